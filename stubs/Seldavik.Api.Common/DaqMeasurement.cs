// Stand-in for the vendor's Common API (Seldavik.Api.Common): a measurement of the signals added to it. StartDaq starts
// streaming them from their devices; each FillMeasurementValues gives every signal the samples that arrived since the
// last one, with times in seconds from the start; StopDaq stops the devices.
using System;
using System.Collections.Generic;
using System.Linq;
using Seldavik.Api.Common.Core.DllInterfacing;
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Entities.Signals;
using Seldavik.Api.Common.Entities.Values;
using Seldavik.Api.Common.Enums;

namespace Seldavik.Api.Common
{
    public class DaqMeasurement : IDisposable
    {
        static readonly DateTime s_Epoch = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        readonly List<KeyValuePair<Device, List<Signal>>> m_Signals = new List<KeyValuePair<Device, List<Signal>>>();
        readonly List<IDeviceStream> m_Streams = new List<IDeviceStream>();
        readonly List<SignalValueStream> m_Values = new List<SignalValueStream>();
        int m_nBufferTime = 2000;
        bool m_bDeleteBufferOnStop;

        /// <summary>In seconds since 2000-01-01 UTC; 0 until started.</summary>
        public double MeasurementStartUTCTime { get; private set; }

        public bool IsRunning { get; private set; }

        public void AddSignals(Device device, params Signal[] signals)
        {
            List<Signal> deviceSignals = SignalsOf(device);
            if (deviceSignals == null)
            {
                deviceSignals = new List<Signal>();
                m_Signals.Add(new KeyValuePair<Device, List<Signal>>(device, deviceSignals));
            }
            deviceSignals.AddRange(signals.Where(signal => !deviceSignals.Contains(signal)));
        }

        public void RemoveSignals(Device device, params Signal[] signals)
        {
            List<Signal> deviceSignals = SignalsOf(device);
            if (deviceSignals != null)
            {
                deviceSignals.RemoveAll(signal => signals.Contains(signal));
            }
        }

        /// <param name="bufferTimeout">In ms: the values a signal keeps between two fetches.</param>
        public void PrepareDaq(int bufferTimeout, int maxNumberOfConcurrentDaqThreads, int syncAnalysisCacheSize, bool deleteBufferOnStop, bool turnOffConverterMemoryWarning)
        {
            m_nBufferTime = bufferTimeout;
            m_bDeleteBufferOnStop = deleteBufferOnStop;
        }

        /// <returns>The start time, as MeasurementStartUTCTime.</returns>
        public double StartDaq(DataAcquisitionMode acquisitionMode, int syncTimeOut)
        {
            if (IsRunning)
            {
                throw new InvalidOperationException("The measurement is already running.");
            }
            try
            {
                foreach (KeyValuePair<Device, List<Signal>> entry in m_Signals.Where(entry => entry.Value.Count > 0))
                {
                    IDeviceStream stream = entry.Key.Plugin.StartStreaming(entry.Key, entry.Value, syncTimeOut);
                    m_Streams.Add(stream);
                    m_Values.AddRange(entry.Value.Select((signal, index) => new SignalValueStream(stream, index, signal, m_nBufferTime)));
                }
            }
            catch
            {
                StopStreams();
                throw;
            }
            MeasurementStartUTCTime = (DateTime.UtcNow - s_Epoch).TotalSeconds;
            IsRunning = true;
            return MeasurementStartUTCTime;
        }

        public void StopDaq()
        {
            StopStreams();
            if (m_bDeleteBufferOnStop)
            {
                foreach (Signal signal in m_Signals.SelectMany(entry => entry.Value))
                {
                    signal.ContinuousMeasurementValues = new MeasurementValues(new double[0], new double[0], new MeasurementValueState[0], false);
                }
            }
            IsRunning = false;
        }

        public void FillMeasurementValues()
        {
            if (IsRunning)
            {
                foreach (SignalValueStream values in m_Values)
                {
                    values.Fetch();
                }
            }
        }

        public void Dispose()
        {
            StopStreams();
            IsRunning = false;
        }

        List<Signal> SignalsOf(Device device)
        {
            return m_Signals.Where(entry => entry.Key == device).Select(entry => entry.Value).FirstOrDefault();
        }

        void StopStreams()
        {
            foreach (IDeviceStream stream in m_Streams)
            {
                stream.Dispose();
            }
            m_Streams.Clear();
            m_Values.Clear();
        }
    }
}
