/*
 * Owns one native streaming session, whose id comes from StreamingIDGenerator, and exposes
 * per-device operations on it through StreamingWrapper. The constructor initializes the session
 * and enables asynchronous synchronization, and Dispose or the finalizer exits it once. Callers
 * connect a device, register its signals, start streaming, read measurements and stop. State
 * checks compare the device's state code with 0 (initialized) and 2 (running), and the wait
 * methods poll that code every millisecond until it matches or the device timeout passes. Signal
 * ids are positions in the list given to RegisterSignals, which FillMetadata and ReadMeasurements
 * rely on.
 */
using System;

using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Seldavik.Api.Privalix.Helpers;
using Seldavik.Api.Privalix.StreamingDllInterfacing;
using Seldavik.Api.Common.Core.Streaming;
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Entities.ConnectionInfos;
using Seldavik.Api.Common.Exceptions;
using Seldavik.Custom.Privalix.HardwareModel;

using Perception.Win32;

namespace Seldavik.Custom.Privalix.StreamingInterfacing
{
    internal class StreamingManager : IDisposable
    {
        /// <summary>
        /// Caps the values requested per ReadMeasurements call, however large the caller's buffer
        /// is.
        /// </summary>
        private const int MAX_MEASUREMENT_VALUES_PER_CALL = 200000;

        private const int MAX_SIGNALS_PER_DEVICE = 128;

        /// <summary>
        /// Device state codes; any other value counts as neither initialized nor running.
        /// </summary>
        private const int STATE_INITIALIZED = 0;
        private const int STATE_RUNNING = 2;



        private bool _disposed;
        /// <summary>
        /// Serializes Dispose so the session is exited at most once.
        /// </summary>
        private readonly object _syncLock;
        private readonly int _sessionID;


        /// <summary>
        /// StartStreaming divides this by 1000 to get the packet rate, so 500 becomes 0.5.
        /// </summary>
        private int _dataFetchingInterval;



        #region Construction & Destruction
        /// <summary>
        /// The native session opens immediately, so each instance should be disposed; otherwise the
        /// finalizer exits the session.
        /// </summary>
        internal StreamingManager(int dataFetchingInterval)
        {
            this._syncLock = new object();
            this._disposed = false;
            this._sessionID = StreamingIDGenerator.NewID();

            this._dataFetchingInterval = dataFetchingInterval;

            Initialize();
        }

        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~StreamingManager()
        {
            Dispose(false);
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }



        #endregion
           


        /// <summary>
        /// Static, so it needs no session id and works independently of any instance.
        /// </summary>
        internal static void Exit()
        {
            StreamingWrapper.Exit();
        }

        /// <summary>
        /// Requires the device's ConnectionInfo to be a StreamingConnectionInfo and throws
        /// ConnectionFailedException otherwise. Two services are sent, daqStream and then http,
        /// with the library default timeout of 0.
        /// </summary>
        internal void Connect(PrivalixDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            StreamingConnectionInfo info = device.ConnectionInfo as StreamingConnectionInfo;
            if (info == null)
            {
                throw new ConnectionFailedException(string.Format("No connection info for streaming ({0}) available for device {1}", typeof(StreamingConnectionInfo).Name, device.SerialNo));
            }

            int deviceId = device.StreamingUniqueID;
            string ipAddress = info.IpAddress;

            NativeMethods.SELDAVIK_Stream_Service streamingPort = new NativeMethods.SELDAVIK_Stream_Service() { Port = (ushort)info.StreamingPort, Type = "daqStream" };
            NativeMethods.SELDAVIK_Stream_Service httpPort = new NativeMethods.SELDAVIK_Stream_Service() { Port = (ushort)info.HttpPort, Type = "http" };

            NativeMethods.SELDAVIK_Stream_Service[] services = new NativeMethods.SELDAVIK_Stream_Service[] { streamingPort, httpPort };
            UIntPtr countServices = (UIntPtr)services.Length;

            uint libDefaultReadTimout = 0;



            // services is passed by ref, so the wrapper may update or replace the array.
            StreamingWrapper.ConnectSessionDevice(this._sessionID, deviceId, ipAddress, ref services, countServices, libDefaultReadTimout);

            // Legacy data rate calculation is enabled only when the device's rate domain is the
            // signal domain.
            bool enableLegacyDataRateCalculation = (device.DataRateDomain == Api.Common.Enums.DataRateDomainType.dataRateDomainSignal);
            StreamingWrapper.SetSessionDeviceLegacyDataRateCalculation(this._sessionID, deviceId, enableLegacyDataRateCalculation);
        }

        /// <summary>
        /// device is not null-checked here, so a null device throws NullReferenceException.
        /// </summary>
        internal void Disconnect(PrivalixDevice device)
        {
            StreamingWrapper.DisconnectSessionDevice(this._sessionID, device.StreamingUniqueID);
        }

        /// <summary>
        /// Gives each signal its list position, starting at 0, as its id and registers it with
        /// sample rate 0 and the time-signal flag off. The path sent is the signal's GetUniqueID
        /// value. Reordering the list afterwards would misalign ids with the indices used by
        /// ReadMeasurements.
        /// </summary>
        internal void RegisterSignals(PrivalixDevice device, List<PrivalixSignal> signals)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            if (signals == null)
            {
                throw new ArgumentNullException("signals");
            }

            int deviceId = device.StreamingUniqueID;
            double initialSampleRate = 0;

            for (int index = 0; index < signals.Count; ++index)
            {
                int signalId = index;
                string signalPath = signals[index].GetUniqueID();

                StreamingWrapper.InitSessionDeviceGroupSignal(this._sessionID, deviceId, signalId, signalPath, initialSampleRate, false);
            }

        }

        internal bool IsInitialized(PrivalixDevice device)
        {
            return (GetStateCode(device) == STATE_INITIALIZED);
        }

        internal bool IsStreaming(PrivalixDevice device)
        {
            return (GetStateCode(device) == STATE_RUNNING);
        }

        internal void WaitUntilStreamingIsInitialized(PrivalixDevice device)
        {
            WaitForState(device, STATE_INITIALIZED, "initialize");
        }

        internal void WaitUntilStreamingIsRunning(PrivalixDevice device)
        {
            WaitForState(device, STATE_RUNNING, "connect");
        }

        /// <summary>
        /// Throws InvalidOperationException unless the device reports state 0 first. With a
        /// fetching interval of 0, the packet rate passed is 0.0.
        /// </summary>
        internal void StartStreaming(PrivalixDevice device, int timeout = 0)
        {
            if (!IsInitialized(device))
            {
                throw new InvalidOperationException(string.Format("The device {0} is not connected for streaming.", device.GetUniqueID()));
            }

            int deviceId = device.StreamingUniqueID;
            int triggerType = 0;

            StreamingWrapper.ChooseSessionDevicePacketRate(this._sessionID, deviceId, this._dataFetchingInterval / 1000.0);
            StreamingWrapper.StartSessionDevice(this._sessionID, deviceId, triggerType, (uint)timeout);
        }

        /// <summary>
        /// Returns the wrapper's result without waiting, so callers then poll
        /// WaitUntilStreamingIsInitialized, as CommunicationManager does.
        /// </summary>
        internal bool StopStreaming(PrivalixDevice device)
        {
            return StreamingWrapper.StopSessionDevice(this._sessionID, device.StreamingUniqueID);
        }

        /// <summary>
        /// Copies the measurements of a registered signal that arrived since the last read and returns their number.
        /// </summary>
        internal int ReadMeasurements(PrivalixDevice device, int signalIndex, double[] values)
        {
            uint valuesRead;
            // A 50-element buffer requests 50 values, while a 300000-element buffer requests only
            // 200000; signalIndex is the id given by RegisterSignals.
            uint requested = (uint)Math.Min(values.Length, MAX_MEASUREMENT_VALUES_PER_CALL);
            StreamingWrapper.ReadSessionDeviceSignalMeasurements(this._sessionID, device.StreamingUniqueID, signalIndex, values, requested, out valuesRead);
            return (int)valuesRead;
        }

        internal string GetLastErrorText(PrivalixDevice device)
        {
            return StreamingWrapper.GetLastErrorText(this._sessionID, device.StreamingUniqueID);
        }

        internal List<string> GetSignalPathList(PrivalixDevice device)
        {
            List<string> allSignalPaths = new List<string>();

            int deviceId = device.StreamingUniqueID;

            UIntPtr valuesReceived = UIntPtr.Zero;
            UIntPtr maxSignalPaths = UIntPtr.Zero;
            // The first call, with a null array and a zero maximum, only reports through
            // valuesReceived how many paths exist.
            StreamingWrapper.ReadSessionDeviceSignalPathsList(this._sessionID, deviceId, null, ref maxSignalPaths, out valuesReceived);

            NativeMethods.SELDAVIK_Stream_Path[] pathList = new NativeMethods.SELDAVIK_Stream_Path[valuesReceived.ToUInt32()];
            // The second call fills an array of exactly that size, and the loop copies as many
            // entries as that call reports.
            maxSignalPaths = (UIntPtr)pathList.Length;

            StreamingWrapper.ReadSessionDeviceSignalPathsList(this._sessionID, deviceId, pathList, ref maxSignalPaths, out valuesReceived);
            uint numberOfValuesCopied = valuesReceived.ToUInt32();

            if (pathList != null)
            {
                for (int i = 0; i < numberOfValuesCopied; ++i)
                {
                    // Trim removes the whitespace that pads each fixed-length path.
                    allSignalPaths.Add(pathList[i].SigPath.Trim());
                }
            }

            return allSignalPaths;
        }

        internal void FillMetadata(PrivalixDevice device, List<PrivalixSignal> allSignals)
        {
            int deviceId = device.StreamingUniqueID;
            int inputCount = allSignals.Count;

            UIntPtr maxSignals = UIntPtr.Zero;
            UIntPtr valuesReceived = UIntPtr.Zero;
            
            StreamingWrapper.ReadSignalsList(null, ref maxSignals, out valuesReceived);
            int deviceCount = (int)valuesReceived.ToUInt32();

            // This device's signals are taken to be the last inputCount entries of the library
            // list. For example, 10 reported and 4 given gives offset 6, so slots 6 to 9 map to
            // signals 0 to 3.
            int offset = deviceCount - inputCount;

            NativeMethods.SELDAVIK_Stream_Signal[] dataList = new NativeMethods.SELDAVIK_Stream_Signal[deviceCount];
            for (int index = offset; index < deviceCount; ++index)
            {
                int signalIndex = index - offset;
                PrivalixSignal signal = allSignals[signalIndex];

                dataList[index] = new NativeMethods.SELDAVIK_Stream_Signal(this._sessionID, deviceId, signalIndex, signal.GetUniqueID(), 0, 0, "");
            }
                        
            maxSignals = (UIntPtr)deviceCount;
            StreamingWrapper.ReadSignalsList(dataList, ref maxSignals, out valuesReceived);

            // Any count other than the array size throws, so a short read is never left with
            // default entries.
            if (valuesReceived.ToUInt32() != deviceCount)
            {
                throw new StreamingInitializationFailedException(string.Format("Streaming error: Metadata is missing for some signals of device {0}", device.GetUniqueID()));
            }

            decimal initialSampleRate = default(decimal);
            for (int index = offset; index < deviceCount; ++index)
            {
                int signalIndex = index - offset;

                // Each returned path must equal the SignalReference of the signal in the same
                // position; otherwise initialization fails.
                if (allSignals[signalIndex].SignalReference != dataList[index].SigPath)
                {
                    throw new StreamingInitializationFailedException(string.Format("Streaming error: Metadata is in a wrong order for some signals of device {0}", device.GetUniqueID()));
                }
                // The first nonzero rate becomes the reference, and a later different rate only
                // logs a warning, so each signal keeps its own rate. For rates 0, 100 and 200, the
                // reference becomes 100 and the 200 triggers the warning.
                allSignals[signalIndex].SampleRate = Convert.ToDecimal(dataList[index].ActualSampleRateFreq);

                if (initialSampleRate == decimal.Zero)
                {
                    initialSampleRate = allSignals[signalIndex].SampleRate;
                }
                else
                {
                    if (initialSampleRate != allSignals[signalIndex].SampleRate)
                    {
                        percLib32.PERC_LOG("StreamingManaged.cs", "Multiple samplerates are currently not supported!", percLib32.PercLogCategory.Warning);
                    }
                }

                allSignals[signalIndex].Unit = dataList[index].SigUnit;
            }
        }



        private void Initialize()
        {
            StreamingWrapper.InitSession(this._sessionID);
            StreamingWrapper.EnableSessionSynchronizeAsynchronous(this._sessionID);
        }

        private void CleanUp()
        {
            StreamingWrapper.ExitSession(this._sessionID);
        }

        private int GetStateCode(PrivalixDevice device)
        {
            return StreamingWrapper.GetSessionDeviceState(this._sessionID, device.StreamingUniqueID);
        }

        /// <summary>
        /// isDisposing is not consulted: both paths exit the session, and the flag makes repeated
        /// calls do nothing.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            lock (this._syncLock)
            {
                if (!this._disposed)
                {
                    CleanUp();

                    this._disposed = true;
                }
            }
        }

        private void WaitForState(PrivalixDevice device, int expectedState, string stateMsg)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // device.Timeout is compared with elapsed milliseconds, so a timeout of 0 throws on
            // the first failed check after any time has passed; the message names the phase given
            // in stateMsg.
            while (GetStateCode(device) != expectedState)
            {
                if (sw.ElapsedMilliseconds > device.Timeout)
                {
                    throw new StreamingInitializationFailedException(string.Format("Streaming initialization timeout for device {0} during {1}.", device.GetUniqueID(), stateMsg));
                }
                Thread.Sleep(1);
            }
        }
    }
}
