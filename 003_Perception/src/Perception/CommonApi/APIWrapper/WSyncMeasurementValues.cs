/*
 * Holds snapshot values for synchronous signals, where times come from the start time and the
 * sample rate rather than from per-sample timestamps. The end time is the start time plus (Count -
 * 1) sample periods. TimeStamps builds the full time array only when the copied timestamp array
 * does not match Count, stores it in place of the copied one, and returns the stored array on
 * later reads.
 */
using Seldavik.Api.Common.Entities;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Win32.Helpers;
using Seldavik.Api.Common.Enums;

namespace Perception.CommonApi.APIWrapper
{
    internal class WSyncMeasurementValues : WMeasurementValues
    {
        /// <summary>
        /// Converted from the library's decimal rate once, at construction.
        /// </summary>
        double m_dSampleRate;

        public WSyncMeasurementValues(MeasurementValues values, decimal dSampleRate)
            : base(values)
        {
            m_dSampleRate = System.Decimal.ToDouble(dSampleRate);
        }

        #region IMeasurementValues Members

        public override bool SampleValid(int n)
        {
            using (APILockingHelper.Lock)
            {
                if (n < m_States.Length || m_States.Length == 1)
                {
                    return (m_States[m_States.Length == 1 ? 0 : n] == MeasurementValueState.Valid);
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
                    // For example, a start time of 100.0, a Count of 5 and a rate of 1000 give
                    // 100.004.
                    return StartTime + (Count - 1) / m_dSampleRate;
                }
            }
        }

        public override double[] TimeStamps
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    // For example, a single copied timestamp, a Count of 4 and a rate of 2 give
                    // start, +0.5, +1.0 and +1.5.
                    if (m_Timestamps.Length != Count)
                    {
                        double[] ts = new double[Count];

                        double dStartTime = StartTime;

                        for (int n = 0; n < Count; n++)
                        {
                            ts[n] = dStartTime + n / m_dSampleRate;
                        }

                        m_Timestamps = ts;
                    }

                    return m_Timestamps;
                }
            }
        }

        public override double[] GetCorrectedTimestamps(double dRelativeOffset)
        {
            using (APILockingHelper.Lock)
            {
                double[] tss = (double[])this.TimeStamps.Clone();
                for (int i = 0; i < Count; i++)
                {
                    tss[i] = tss[i] - dRelativeOffset;
                }
                return tss;
            }
        }

        #endregion IMeasurementValues Members
    }
}
