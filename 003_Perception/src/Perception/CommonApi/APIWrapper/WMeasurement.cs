/*
 * Runs the measurement lifecycle through the facade. The constructor creates the first
 * measurement, and PrepareDaq, StartDaq, FillMeasurementValues and StopDaq then act on whichever
 * measurement is current. The m_bStarted flag makes FillMeasurementValues do nothing unless
 * StartDaq succeeded and StopDaq has not run since. StopDaq always closes the measurement and
 * creates a new one, so signals added before the stop belonged to the closed measurement. Only
 * StartDaq passes exceptions on; the other methods log them and return.
 */
using Perception.CommonApi.APIWrapper.Helpers;
using Perception.Win32.Helpers;
using System;

namespace Perception.CommonApi.APIWrapper
{
    /// <summary>
    /// A measurement where all the daq channels can be executed
    /// </summary>
    internal class WMeasurement
    {
        /// <summary>
        /// True if the measurement actually was started
        /// </summary>
        private bool m_bStarted;

        /// <summary>
        /// The same facade the environment and the device wrappers use, so signals added through
        /// WSignal land in the measurement this class starts.
        /// </summary>
        private ICommonApiFacade _facade;

        /// <summary>
        /// Passed as the bufferTimeout argument of the facade's PrepareDaq.
        /// </summary>
        private const int DAQ_BUFFER_IN_MS = 2000;
        /// <summary>
        /// Passed as syncTimeOut to StartDaq and replaces the facade's default of 5000.
        /// </summary>
        private const int DAQ_START_TIMEOUT = 40000;

        /// <summary>
        /// Creates a new WMeasurement
        /// </summary>
        /// <param name="facade">API Facade</param>
        public WMeasurement(ICommonApiFacade facade)
        {
            _facade = facade;
            _facade.CreateMeasurement();
        }

        /// <summary>
        /// Fills the channels with new measurement values
        /// </summary>
        public void FillMeasurementValues()
        {
            using (APILockingHelper.Lock)
            {
                try
                {
                    // Before a successful start, or after a stop, the call returns without
                    // touching the library.
                    if (!m_bStarted)
                    {
                        return;
                    }
                    _facade.FillMeasurementValues();

                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Prepares the daq measurement by setting the buffer to 2000ms and allowing only one daq thread
        /// </summary>
        public void PrepareDaq()
        {
            using (APILockingHelper.Lock)
            {
                try
                {
                    // The second argument limits acquisition to one concurrent thread.
                    _facade.PrepareDaq(DAQ_BUFFER_IN_MS, 1);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Stops the data acquisition and prepares a new measurement
        /// </summary>
        public void StopDaq()
        {
            using (APILockingHelper.Lock)
            {
                try
                {
                    // The flag is cleared before stopping, so it stays off even if the stop
                    // throws.
                    m_bStarted = false;
                    _facade.StopDaq();
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
                finally
                {
                    // Runs even when stopping failed, so a fresh measurement is always in place
                    // afterwards.
                    _facade.CreateMeasurement();
                }
            }
        }

        /// <summary>
        /// Starts the data acquisition by starting the daq components
        /// </summary>
        public void StartDaq()
        {
            using (APILockingHelper.Lock)
            {
                try
                {
                    _facade.StartDaq(Seldavik.Api.Common.Enums.DataAcquisitionMode.LastCompleteRecord, DAQ_START_TIMEOUT);
                    // Set only after StartDaq returns, which happens once the facade has seen
                    // IsRunning become true.
                    m_bStarted = true;
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    throw;
                }
            }
        }

        public double StartTime
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    // After StopDaq this reads from the newly created measurement, not from the
                    // stopped one.
                    return _facade.MeasurementStartUTCTime;
                }
            }
        }

    }
}
