// Stand-in for the vendor's Common API (Seldavik.Api.Common.Entities.Values): the measurement's reader of one signal:
// takes the samples that arrived since the last fetch and makes them the signal's MeasurementValues.
using System;
using System.Linq;
using Seldavik.Api.Common.Core.DllInterfacing;
using Seldavik.Api.Common.Entities.Signals;
using Seldavik.Api.Common.Enums;

namespace Seldavik.Api.Common.Entities.Values
{
    public class SignalValueStream
    {
        readonly IDeviceStream m_Stream;
        readonly int m_nIndex;
        readonly Signal m_Signal;
        readonly double[] m_Buffer;
        long m_nSamplesBefore;

        /// <param name="bufferTime">In ms: the values kept between two fetches (at least one).</param>
        public SignalValueStream(IDeviceStream stream, int index, Signal signal, int bufferTime)
        {
            m_Stream = stream;
            m_nIndex = index;
            m_Signal = signal;
            m_Buffer = new double[Math.Max(1, (int)Math.Ceiling((double)signal.SampleRate * bufferTime / 1000.0))];
        }

        public void Fetch()
        {
            bool bOverrun = false;
            int nRead = m_Stream.Read(m_nIndex, m_Buffer);
            double[] values = m_Buffer.Take(nRead).ToArray();
            // More than the buffer holds: keep the newest and drop the older ones.
            while (nRead == m_Buffer.Length)
            {
                nRead = m_Stream.Read(m_nIndex, m_Buffer);
                if (nRead > 0)
                {
                    bOverrun = true;
                    m_nSamplesBefore += nRead;
                    values = values.Skip(nRead).Concat(m_Buffer.Take(nRead)).ToArray();
                }
            }

            double dRate = (double)m_Signal.SampleRate;
            long nFirst = m_nSamplesBefore;
            double[] timestamps = Enumerable.Range(0, values.Length).Select(n => (nFirst + n) / dRate).ToArray();
            m_nSamplesBefore += values.Length;

            MeasurementValueState[] states = Enumerable.Repeat(MeasurementValueState.Valid, values.Length).ToArray();
            m_Signal.ContinuousMeasurementValues = new MeasurementValues(values, timestamps, states, bOverrun);
        }
    }
}
