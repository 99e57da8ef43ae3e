using RecordingInterface;

namespace Perception.Recording.Loader.Base
{
    /// <summary>
    /// The sample axis of a recorder: start, step, sample count and trigger.
    /// </summary>
    public class DataSweep
    {
        private double m_dTriggerTime;
        private TriggerSourceInfo m_TriggerSource = TriggerSourceInfo.tsiUnknown;

        public DataSweep(double X0, double XStep, int SampleCount)
        {
            this.X0 = X0;
            this.XStep = XStep;
            this.SampleCount = SampleCount;
        }

        public double X0 { get; private set; }

        public double XStep { get; private set; }

        public int SampleCount { get; protected set; }

        /// <summary>
        /// The kind of data, as the recorder added the sweep.
        /// </summary>
        public DataSourceSelect Source { get; internal set; }

        public void SetTriggerInfo(double TriggerTime)
        {
            SetTriggerInfo(TriggerTime, TriggerSourceInfo.tsiUnknown);
        }

        public void SetTriggerInfo(double TriggerTime, TriggerSourceInfo TriggerSource)
        {
            m_dTriggerTime = TriggerTime;
            m_TriggerSource = TriggerSource;
        }

        /// <summary>
        /// StartTime is the x of the first sample, EndTime the x of the last one; a recorded sweep is finished.
        /// </summary>
        public virtual void GetInfo(out double StartTime, out double EndTime, out double TriggerTime,
                                    out TriggerSourceInfo TriggerSource, out bool Finished)
        {
            StartTime = X0;
            EndTime = X0 + (SampleCount > 0 ? SampleCount - 1 : 0) * XStep;
            TriggerTime = m_dTriggerTime;
            TriggerSource = m_TriggerSource;
            Finished = true;
        }
    }
}
