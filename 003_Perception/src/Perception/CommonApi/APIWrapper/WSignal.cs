/*
 * Wraps one library signal together with its device and the shared facade. It reports the unit and
 * sample rate, hands out a snapshot of the continuous measurement values, and adds itself to or
 * removes itself from the current measurement. GetValues builds a synchronous or an asynchronous
 * snapshot depending on this signal's own mode. The unit is read by reflection from a public
 * property named Unit on the signal's runtime type, and the result is cached. Add and remove
 * failures are only logged.
 */
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Entities.Signals;
using Seldavik.Api.Common.Entities.Values;
using Seldavik.Api.Common.Enums;
using Perception.CommonApi.APIWrapper.Helpers;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Win32.Helpers;
using System;
using System.Linq;
using System.Reflection;

namespace Perception.CommonApi.APIWrapper
{
    internal class WSignal : ISignal
    {
        /// <summary>
        /// Cached unit, null until YUnit is first read.
        /// </summary>
        private string _unit;

        private ICommonApiFacade _facade;

        private Signal _signal; // native signal

        private Device _device;

        public WSignal(ICommonApiFacade facade, Device device, Signal signal)
        {
            _signal = signal;
            _device = device;
            _facade = facade;
        }

        #region ISignal Members

        public string YUnit
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    // Reflection runs only once, because a null result is replaced by an empty
                    // string that is cached as well.
                    if (_unit == null)
                    {
                        _unit = GetUnit();
                    }

                    // Handle some nasty modules that return a null string as the unit, e.g. genHotCOld.
                    if (_unit == null)
                    {
                        _unit = string.Empty;
                    }

                    return _unit;
                }
            }
        }

        public double Samplerate
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    if (_signal.HasSampleRate)
                    {
                        // The library's decimal rate is converted to double.
                        return (double)_signal.SampleRate;
                    }

                    //return malformed value ==> will trigger sync detection in client layer
                    return double.NaN;
                }
            }
        }

        /// <summary>
        /// Each call builds a new snapshot from the library's current continuous values; the
        /// synchronous form also takes the sample rate to compute times.
        /// </summary>
        public IMeasurementValues GetValues()
        {
            using (APILockingHelper.Lock)
            {
                if (IsSynchronous)
                {
                    return new WSyncMeasurementValues(_signal.ContinuousMeasurementValues, _signal.SampleRate);
                }
                else
                {
                    return new WAsyncMeasurementValues(_signal.ContinuousMeasurementValues);
                }
            }
        }

        /// <summary>
        /// Add this signal to the measurement
        /// </summary>
        public void AddToMeasurement()
        {
            using (APILockingHelper.Lock)
            {
                try
                {
                    // Failures are logged and not rethrown, so the caller cannot tell whether the
                    // signal was added.
                    _facade.AddSignals(_device, _signal);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Remove this signal from the measurement
        /// </summary>
        public void RemoveFromMeasurement()
        {
            using (APILockingHelper.Lock)
            {
                try
                {
                    _facade.RemoveSignals(_device, _signal);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }

        #endregion ISignal Members

        /// <summary>
        /// Evaluated per signal on every call, separately from WChannel's flag, which looks only at
        /// the channel's first signal.
        /// </summary>
        private bool IsSynchronous
        {
            get
            {
                // Even if a module has synckind SYNC, some of the signals might be ASYNCHRONOUS, so we decided to evaluate this once per signal.
                return _signal.SynchronMode == SynchronMode.Sync;
            }
        }

        public override string ToString()
        {
            return "WSignal_" + _signal.Name;
        }

        /// <summary>
        /// GetProperty with only a name finds public properties; the as-cast gives null when the
        /// value is not a string.
        /// </summary>
        private string GetUnit()
        {
            Type signalType = _signal.GetType();
            PropertyInfo unitProperty = signalType.GetProperty("Unit");
            if (unitProperty != null)
            {
                return unitProperty.GetValue(_signal, null) as string;
            }

            return null;
        }

    }
}
