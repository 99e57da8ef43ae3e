using System;
using System.Collections.Generic;
using System.Drawing;

namespace Perception.Recording.Loader.Base
{
    /// <summary>
    /// A channel of a recorder: name, unit, colours, the scaling of its raw values and the raw values themselves.
    /// </summary>
    public abstract class DataChannel
    {
        private List<DataVNorm> m_VNorms = new List<DataVNorm>();

        protected DataChannel(DataRecorder Recorder)
        {
            this.Recorder = Recorder;
        }

        public DataRecorder Recorder { get; private set; }

        public string Name { get; protected set; }

        public string YUnits { get; protected set; }

        public Color PrimaryColor { get; protected set; }

        public Color SecondaryColor { get; protected set; }

        /// <summary>
        /// The scalings of the raw values, each valid from its X0 on.
        /// </summary>
        public IList<DataVNorm> VNorms
        {
            get { return m_VNorms.AsReadOnly(); }
        }

        /// <summary>
        /// Raised by NotifyDataChanged when the channel's values changed or grew.
        /// </summary>
        public event EventHandler DataChanged;

        protected void AddVNorm(DataVNorm VNorm)
        {
            m_VNorms.Add(VNorm);
        }

        /// <summary>
        /// Reads ResultCount raw values of the sweep, starting with sample FirstSample (counted from 1).
        /// </summary>
        public abstract void Waveform(DataSweep Sweep, int FirstSample, int ResultCount, out object Data);

        public void NotifyDataChanged()
        {
            EventHandler handler = DataChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
