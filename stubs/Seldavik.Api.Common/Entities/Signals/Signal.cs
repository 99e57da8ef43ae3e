// Stand-in for the vendor's Common API (Seldavik.Api.Common.Entities.Signals): a signal of a channel, with the values
// the running measurement fetched for it last.
using Seldavik.Api.Common.Enums;

namespace Seldavik.Api.Common.Entities.Signals
{
    public class Signal
    {
        public Signal()
        {
            SynchronMode = SynchronMode.Sync;
            ContinuousMeasurementValues = new MeasurementValues(new double[0], new double[0], new MeasurementValueState[0], false);
        }

        public string Name { get; set; }

        public SynchronMode SynchronMode { get; set; }

        /// <summary>In Hz; 0 while unknown.</summary>
        public decimal SampleRate { get; set; }

        public bool HasSampleRate
        {
            get { return SampleRate > 0; }
        }

        /// <summary>Replaced by each DaqMeasurement.FillMeasurementValues while the signal is measured.</summary>
        public MeasurementValues ContinuousMeasurementValues { get; internal set; }

        public virtual string GetUniqueID()
        {
            return Name;
        }
    }
}
