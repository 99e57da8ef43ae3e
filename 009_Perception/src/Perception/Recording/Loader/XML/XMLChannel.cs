/*
 * Exposes one logged column as a COM-visible channel of the recording. The constructor copies the
 * name and units from its YHeader and sets a display range from the header's extremes. Sample
 * requests are passed to the owning XMLRecorder, which reads them from the reader's matrix under a
 * lock.
 */
using Perception.Core.Diagnostics;
using System.Runtime.InteropServices;
namespace Perception.Recording.Loader.XML
{
    [ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class XMLChannel : Perception.Recording.Loader.Base.DataChannel
    {
        private YHeader m_YHeader;
        /// <summary>
        /// The channel ID is the column index that XMLReader.Waveform reads from the data matrix.
        /// </summary>
        private int m_nChannelID;

        public int ChannelID { get { return m_nChannelID; } }

        // flag set in ReadDataAgain function of XMLReader and serving for updating the displaypage
        public bool bDataAdded;

        /// <summary>
        /// Set by XMLReader.ReadDataAgain when a value this column already had differs after a
        /// reread; the timer callback in XMLRecording then calls NotifyDataChanged.
        /// </summary>
        public bool bDataChanged;

        // start and end time for updating the visible data range of the displaypage
        public double dStartChangedTime = double.NaN;
        public double dEndChangedTime = double.NaN;
        public XMLChannel(Perception.Recording.Loader.Base.DataRecorder Recorder, YHeader hdr, int ChannelID)
            : base(Recorder)
        {
            m_YHeader = hdr;
            m_nChannelID = ChannelID;

            Name = hdr.Name;
            YUnits = hdr.YUnits;
            Perception.Recording.Loader.Base.DataVNorm VNorm = new Perception.Recording.Loader.Base.DataVNorm(hdr.StartTime, 0.0, 1.0);
            // The display range adds 10 % of the value span above and below. For example, Maximum
            // 10 and Minimum 0 give DisplayFrom 11 and DisplayTo -1.
            double d = hdr.Maximum - hdr.Minimum;
            VNorm.DisplayFrom = hdr.Maximum + 0.1 * d;
            VNorm.DisplayTo = hdr.Minimum - 0.1 * d;
            AddVNorm(VNorm);
        }
        public override void Waveform(Perception.Recording.Loader.Base.DataSweep Sweep, int FirstSample, int ResultCount, out object Data)
        {
            Data = null;
            // Retrieve a one-dimensional array of the data
            ((XMLRecorder)Recorder).Waveform(this, Sweep, FirstSample, ResultCount, out Data);

        }

    }
}
