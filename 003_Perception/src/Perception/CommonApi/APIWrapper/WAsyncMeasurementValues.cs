/*
 * Holds samples from asynchronous signals, whose times come from the library's per-sample
 * timestamps and not from a sample rate. Validity is read per index from the copied states, and
 * every time value is taken from the copied timestamp array.
 */
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Enums;
using Perception.Win32.Helpers;

namespace Perception.CommonApi.APIWrapper
{
    internal class WAsyncMeasurementValues : WMeasurementValues
    {
        public WAsyncMeasurementValues(MeasurementValues values)
            : base(values)
        { }

        public override bool SampleValid(int n)
        {
            using (APILockingHelper.Lock)
            {
                // An index past the copied states returns false instead of throwing.
                if (n < m_States.Length)
                {
                    return (m_States[n] == MeasurementValueState.Valid);
                }
                return false;
            }
        }

        public override double EndTime
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    // The end time is the last copied timestamp, not a value derived from a sample
                    // rate.
                    return m_Timestamps[Count - 1];
                }
            }
        }

        public override double[] TimeStamps
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return m_Timestamps;
                }
            }
        }

        public override double[] GetCorrectedTimestamps(double dRelativeOffset)
        {
            using (APILockingHelper.Lock)
            {
                // Builds a new array so the stored timestamps stay unchanged; for example,
                // timestamps 10.0 and 10.5 with an offset of 10 give 0.0 and 0.5.
                double[] cts = new double[Count];

                for (int i = 0; i < Count; i++)
                {
                    cts[i] = m_Timestamps[i] - dRelativeOffset;
                }
                return cts;
            }
        }

    }
}
