/*
 * Serves as the base class for a snapshot of one library MeasurementValues fetch. The constructor
 * copies values, timestamps and states, each truncated to a shared sample count, and records the
 * overrun flag and the first timestamp as the start time. Because the data is copied, later
 * library updates do not change a snapshot already handed out. Subclasses decide how validity, end
 * time and timestamps are derived. If copying fails, the exception is only logged and the snapshot
 * keeps whatever fields were already set.
 */
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Enums;
using Perception.CommonApi.APIWrapper.Helpers;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Win32;
using Perception.Win32.Helpers;
using System;
using System.Linq;

namespace Perception.CommonApi.APIWrapper
{
    internal abstract class WMeasurementValues : IMeasurementValues
    {
        /// <summary>
        /// The smaller of the reported updated count and the actual length of the value array.
        /// </summary>
        private int m_nSampleCount;
        private bool m_OverrunOccured;
        private double m_StartTime;

        /// <summary>
        /// Protected so subclasses can read it; the synchronous subclass may replace it with
        /// computed times.
        /// </summary>
        protected double[] m_Timestamps;
        protected MeasurementValueState[] m_States;
        private double[] m_Samples;

        //calculates the timestamps
        public abstract double[] TimeStamps { get; }

        public abstract double EndTime { get; }

        public abstract bool SampleValid(int n);

        public abstract double[] GetCorrectedTimestamps(double dRelativeOffset);

        protected WMeasurementValues(MeasurementValues values)
        {
            try
            {
                //take the minimum of actually returned values and valuecount
                //occasion: EtherCAT device will return number of samples >> 800 in case of overrun !!!!
                percLib32.PERC_ASSERT(values.UpdatedValueCount <= values.Values.Length, "Unexpected updatevaluecount: " +
                    values.UpdatedValueCount.ToString() + ". Less actual samples are available: " + values.Values.Length);

                // For example, an UpdatedValueCount of 1200 with 800 values gives 800 samples.
                m_nSampleCount = Math.Min(values.UpdatedValueCount, values.Values.Length);
                m_Samples = CopyArray(values.Values, m_nSampleCount);
                m_Timestamps = CopyArray(values.Timestamps, m_nSampleCount);
                // CopyArray clamps once more, so a timestamp or state array shorter than the
                // sample count gives a shorter copy; for example, one timestamp gives m_Timestamps
                // a length of 1.
                m_States = CopyArray(values.States, m_nSampleCount);

                m_OverrunOccured = values.BufferOverrunOccurred;

                //assume: first sample holds the start time
                m_StartTime = values.Timestamps[0];
            }
            catch (Exception ex)
            {
                // No rethrow: the object is still created, and its arrays may be null with a count
                // of 0.
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Leaves every field at its default value.
        /// </summary>
        protected WMeasurementValues()
        {
        }

        public bool OverrunOccured
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return m_OverrunOccured;
                }
            }
        }

        public int Count
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return m_nSampleCount;
                }
            }
        }

        public double StartTime
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return m_StartTime;
                }
            }
        }

        public double[] Values
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return m_Samples;
                }
            }
        }

        /// <summary>
        /// Clamps the count to the source length; for example, a source of 3 items with a count of
        /// 5 gives a 3-element copy.
        /// </summary>
        private static T[] CopyArray<T>(T[] source, int nSampleCount)
        {
            nSampleCount = Math.Min(source.Length, nSampleCount);
            T[] res = new T[nSampleCount];
            Array.Copy(source, res, nSampleCount);
            return res;
        }
    }
}
