/*
 * Serves as the public entry point: it builds a facade and then an environment and a measurement
 * controller that share it. Building the measurement controller already creates the first library
 * measurement. Every method takes the shared lock and delegates: Scan goes to the environment, and
 * PrepareDaq, StartDaq, StopDaq, PrepareData and StartTime go to the measurement controller.
 * PrepareData does nothing until StartDaq has succeeded. Dispose(true) drops the wrappers and
 * disposes the facade, after which all three fields are null; the finalizer path releases nothing.
 */
using Perception.Win32;
using Perception.Win32.Helpers;
using System;
using System.Collections.Generic;

namespace Perception.CommonApi.APIWrapper
{
    /// <summary>
    /// Implements the DAQNet api
    /// </summary>
    public class WSystem : Interfaces.ISystem, IDisposable
    {
        private ICommonApiFacade _facade;
        private WEnvironment _environment;
        private WMeasurement _measurement;

        /// <summary>
        /// Creates a new WSystem-Object and loads the Common API DLL.
        /// </summary>
        public WSystem()
        {
            // Created first because both other members take it in their constructors.
            _facade = new CommonApiFacade();
            _environment = new WEnvironment(_facade);
            // The WMeasurement constructor calls CreateMeasurement, so a measurement exists as
            // soon as WSystem is built.
            _measurement = new WMeasurement(_facade);
        }

        #region IDisposable Implementation

        ~WSystem()
        {
            // Dispose(false) does nothing in this class; the facade has its own finalizer.
            Dispose(false);
        }

        /// <summary>
        /// Implement IDisposable. 
        /// Do not make this method virtual. 
        /// A derived class should not be able to override this method. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios. 
        // If disposing equals true, the method has been called directly 
        // or indirectly by a user's code. Managed and unmanaged resources 
        // can be disposed. 
        // If disposing equals false, the method has been called by the 
        // runtime from inside the finalizer and you should not reference 
        // other objects. Only unmanaged resources can be disposed. 
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // release managed resource handled by .NET garbage collector
                _environment = null;
                _measurement = null;

                // dispose unmanaged ressource
                IDisposable facadeDisp = _facade as IDisposable;
                // The field is cleared before the facade is disposed, so after Dispose every
                // member of this object meets a null field.
                _facade = null;
                if (facadeDisp != null)
                {
                    facadeDisp.Dispose();
                }
            }
        }

        #endregion IDisposable Implementation

        /// <summary>
        /// Returns all supported devices connectivted to the host
        /// </summary>
        /// <returns></returns>
        public List<Interfaces.IDevice> Scan()
        {
            using (APILockingHelper.Lock)
            {
                // Every call returns new WDevice wrappers, each with its own connector cache.
                return _environment.Scan();
            }
        }

        /// <summary>
        /// Prepares the data acquisition, e.g. sets the UnderRunBuffer etc
        /// </summary>
        public void PrepareDaq()
        {
            using (APILockingHelper.Lock)
            {
                _measurement.PrepareDaq();
            }
        }

        /// <summary>
        /// Stops the data acquisition
        /// </summary>
        public void StopDaq()
        {
            using (APILockingHelper.Lock)
            {
                _measurement.StopDaq();
            }
        }

        /// <summary>
        /// Starts the data acquisition
        /// </summary>
        public void StartDaq()
        {
            using (APILockingHelper.Lock)
            {
                _measurement.StartDaq();
            }
        }

        /// <summary>
        /// Prepares the measurement values
        /// </summary>
        public void PrepareData()
        {
            using (APILockingHelper.Lock)
            {
                // Fetches the latest values only while a measurement is running; otherwise this
                // returns at once.
                _measurement.FillMeasurementValues();
            }
        }

        #region ISystem Members

        public double StartTime
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _measurement.StartTime;
                }
            }
        }

        #endregion ISystem Members
    }
}
