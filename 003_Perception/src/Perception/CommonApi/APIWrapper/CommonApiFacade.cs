/*
 * Every call into the library's DaqEnvironment and a single DaqMeasurement passes through here,
 * behind APILockingHelper.Lock, so the wrapper classes reach the library only through
 * ICommonApiFacade. The environment, taken from the DaqEnvironment singleton, handles scanning and
 * connecting devices. The measurement is created by CreateMeasurement, receives signals through
 * AddSignals, is set up by PrepareDaq, then started and stopped, and is released by
 * CloseMeasurement or Dispose. The measurement members use _daqMeasurement directly, so
 * CreateMeasurement has to run before any of them. StartDaq and StopDaq keep the lock while they
 * poll IsRunning until the library reports the new state.
 */
using Seldavik.Api.Common;
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Entities.Connectors;
using Seldavik.Api.Common.Entities.ConnectionInfos;
using Seldavik.Api.Common.Entities.Problems;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Win32;
using Perception.Win32.Helpers;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Perception.CommonApi.APIWrapper
{
    /// <summary>
    /// Common interface to the API for simpler inheritance of common callbacks
    /// </summary>
    public interface ICommonApiFacade
    {
        /// <summary>
        /// Returns the library's result together with its problem list; once the facade is disposed
        /// it returns false with an empty, non-null list.
        /// </summary>
        bool Connect(Device device, out List<Problem> problems);

        void Disconnect(Device device);

        List<Device> Scan();

        /// <summary>
        /// Prepare a new measurement
        /// </summary>
        void CreateMeasurement();

        /// <summary>
        /// Closes the current measurement
        /// </summary>
        void CloseMeasurement();

        /// <summary>
        /// UTC start time reported by the current measurement; CreateMeasurement must have run
        /// first.
        /// </summary>
        double MeasurementStartUTCTime { get; }

        void AddSignals(Device device, Seldavik.Api.Common.Entities.Signals.Signal signal);

        void RemoveSignals(Device device, Seldavik.Api.Common.Entities.Signals.Signal signal);

        void FillMeasurementValues();

        /// <summary>
        /// Only the buffer timeout and the thread limit come from the caller; the implementation
        /// fixes the remaining library settings.
        /// </summary>
        void PrepareDaq(int bufferTimeout, int maxNumberOfConcurrentDaqThreads);

        /// <summary>
        /// Returns the start time the library reports; syncTimeOut is passed through unchanged and
        /// defaults to 5000.
        /// </summary>
        double StartDaq(Seldavik.Api.Common.Enums.DataAcquisitionMode acquisitionMode, int syncTimeOut = 5000);
        void StopDaq();
    }

    /// <summary>
    /// Implements all calls to the _daqEnvironment
    /// </summary>
    internal class CommonApiFacade : ICommonApiFacade, IDisposable
    {
        /// <summary>
        /// Obtained from the library singleton and set to null by Dispose(true); Connect,
        /// Disconnect and Scan check for that null.
        /// </summary>
        private DaqEnvironment _daqEnvironment;
        /// <summary>
        /// Current measurement, null until CreateMeasurement runs and null again after
        /// CloseMeasurement.
        /// </summary>
        private DaqMeasurement _daqMeasurement;

        /// <summary>
        /// flag to detect redundant calls
        /// </summary>
        private bool m_bDisposed = false;

        /// <summary>
        /// Creates a new facade
        /// </summary>
        internal CommonApiFacade()
        {
            _daqEnvironment = DaqEnvironment.GetInstance();
        }

        #region IDisposable Implementation

        /// <summary>
        /// The finalizer path only sets the disposed flag; the library objects are released only
        /// through Dispose().
        /// </summary>
        ~CommonApiFacade()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true); // release unmanaged and managed resources
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeated calls return at once, so the library objects are disposed at
        /// most once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (m_bDisposed)
            {
                return;
            }

            if (disposing)
            {
                // release managed resource handled by .NET garbage collector
                if (_daqMeasurement != null)
                {
                    _daqMeasurement.Dispose();
                }
                _daqEnvironment.Dispose();
                _daqMeasurement = null;
                _daqEnvironment = null;
            }

            // set flag: dispose has been executed
            m_bDisposed = true;
        }

        #endregion IDisposable Implementation

        #region ICommonApiFacade Members

        public bool Connect(Device device, out List<Problem> problems)
        {
            using (APILockingHelper.Lock)
            {
                // Both the flag and the field are checked, because the finalizer path sets the
                // flag without clearing the field.
                if (!m_bDisposed && _daqEnvironment != null)
                {
                    return _daqEnvironment.Connect(device, out problems);
                }
                else
                {
                    problems = new List<Problem>();
                    // The out parameter gets an empty list here, so callers can always test
                    // problems.Count without a null check.
                    percLib32.PERC_ASSERT_FAILURE_MSG("Connect: Accessing disposed object.");
                    return false;
                }
            }
        }

        public void Disconnect(Device device)
        {
            using (APILockingHelper.Lock)
            {
                // The call still proceeds after the assertion; after Dispose(true) the environment
                // is null, so nothing more happens.
                if (m_bDisposed)
                {
                    percLib32.PERC_ASSERT_FAILURE_MSG("Disconnect: Accessing disposed object.");
                }

                if (_daqEnvironment != null)
                {
                    _daqEnvironment.Disconnect(device);
                }
            }
        }

        public List<Device> Scan()
        {
            using (APILockingHelper.Lock)
            {
                // Returns an empty list rather than null, so WEnvironment and WDevice can
                // enumerate the result directly.
                if (m_bDisposed || _daqEnvironment == null)
                {
                    percLib32.PERC_ASSERT_FAILURE_MSG("Scan: Accessing disposed object.");
                    return new List<Device>();
                }

                return _daqEnvironment.Scan();
            }
        }

        public void CreateMeasurement()
        {
            using (APILockingHelper.Lock)
            {
                // Asserts that the previous measurement was closed; either way the old measurement
                // is closed below before the new one replaces it.
                percLib32.PERC_ASSERT_ERROR(_daqMeasurement == null, "A new measurement is started before CloseMeasurement was called on the previous one.");
                if (_daqMeasurement != null)
                {
                    //Close current measurement to avoid a memleak.
                    CloseMeasurement();
                }

                _daqMeasurement = CreateDaqMeasurement();
            }
        }

        public void CloseMeasurement()
        {
            using (APILockingHelper.Lock)
            {
                // Clearing the field after disposal makes a second CloseMeasurement do nothing.
                if (_daqMeasurement != null)
                {
                    _daqMeasurement.Dispose();
                    _daqMeasurement = null;
                }
            }
        }

        public double MeasurementStartUTCTime
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _daqMeasurement.MeasurementStartUTCTime;
                }
            }
        }

        public void AddSignals(Device device, Seldavik.Api.Common.Entities.Signals.Signal signal)
        {
            using (APILockingHelper.Lock)
            {
                _daqMeasurement.AddSignals(device, signal);
            }
        }

        public void RemoveSignals(Device device, Seldavik.Api.Common.Entities.Signals.Signal signal)
        {
            using (APILockingHelper.Lock)
            {
                _daqMeasurement.RemoveSignals(device, signal);
            }
        }

        public void FillMeasurementValues()
        {
            using (APILockingHelper.Lock)
            {
                _daqMeasurement.FillMeasurementValues();
            }
        }

        public void PrepareDaq(int bufferTimeout, int maxNumberOfConcurrentDaqThreads)
        {
            using (APILockingHelper.Lock)
            {
                // The other PrepareDaq arguments are fixed here: a sync analysis cache of 1000,
                // the buffer deleted on stop, and the converter memory warning turned off.
                int syncAnalysisCacheSize = 1000;
                bool deleteBufferOnStop = true;
                bool turnOffConverterMemoryWarning = true;
                _daqMeasurement.PrepareDaq(bufferTimeout, maxNumberOfConcurrentDaqThreads, syncAnalysisCacheSize, deleteBufferOnStop,
                   turnOffConverterMemoryWarning);
            }
        }

        public double StartDaq(Seldavik.Api.Common.Enums.DataAcquisitionMode acquisitionMode, int syncTimeOut = 5000)
        {
            using (APILockingHelper.Lock)
            {
                double dStartTime = _daqMeasurement.StartDaq(acquisitionMode, syncTimeOut);

                //HH-11421 Make sure we wait until measurement is actually started, since the api
                // will return no data when the measurement is not actually running.
                while (!_daqMeasurement.IsRunning)
                {
                    // Polls every 10 ms with no upper limit while holding the lock, so other
                    // wrapper calls wait until IsRunning becomes true.
                    System.Threading.Thread.Sleep(10);
                }
                return dStartTime;
            }
        }

        public void StopDaq()
        {
            using (APILockingHelper.Lock)
            {
                _daqMeasurement.StopDaq();
                // Waits the same way until the library reports that it is no longer running;
                // WMeasurement.StopDaq creates the next measurement only after this returns.
                while (_daqMeasurement.IsRunning)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
        }
        #endregion ICommonApiFacade Members

        /// <summary>
        /// Called only from CreateMeasurement, which stores the result in _daqMeasurement.
        /// </summary>
        private DaqMeasurement CreateDaqMeasurement()
        {
            return new DaqMeasurement();
        }

    }
}
