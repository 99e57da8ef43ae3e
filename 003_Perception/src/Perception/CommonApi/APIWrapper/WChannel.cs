/*
 * Wraps one library channel of a device and exposes its name, a synchronous flag and a collection
 * of signals. The synchronous flag is fixed at construction from the channel's first signal. The
 * nested WSignals collection serves only index 0; it builds that WSignal on first access and then
 * returns the cached wrapper, so repeated reads through one WChannel give the same signal object.
 */
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Enums;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Win32.Helpers;

namespace Perception.CommonApi.APIWrapper
{
    internal class WChannel : IChannel
    {
        /// <summary>
        /// Handed on to every WSignal so that signals can add themselves to the current
        /// measurement.
        /// </summary>
        private ICommonApiFacade _facade;
        private Device _device;
        private Seldavik.Api.Common.Entities.Channels.Channel _channel;

        private WSignals _signals;

        /// <summary>
        /// Stays the same after construction even if the library signal's mode changes later.
        /// </summary>
        private bool m_bIsSynchronous;

        public WChannel(ICommonApiFacade facade, Device device, Seldavik.Api.Common.Entities.Channels.Channel channel)
        {
            _facade = facade;
            _device = device;
            _channel = channel;
            _signals = new WSignals(this);

            // A channel with no signals counts as synchronous; otherwise only the first signal's
            // mode decides.
            if (_channel.Signals.Count > 0)
            {
                m_bIsSynchronous = _channel.Signals[0].SynchronMode == SynchronMode.Sync;
            }
            else
            {
                m_bIsSynchronous = true;
            }
        }

        #region IChannel Members

        public string Name
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _channel.Name;
                }
            }
        }

        public bool IsSynchronous
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return m_bIsSynchronous;
                }
            }
        }

        /// <summary>
        /// Always reports true and does not read the library channel.
        /// </summary>
        public bool Enabled
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                   //1. no use, just for return
                    return true;
                }
            }
        }

        public ISignals Signals
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _signals;
                }
            }
        }

        /// <summary>
        /// The library's signal count, which can be larger than the at most one signal WSignals
        /// exposes.
        /// </summary>
        public int SignalCount
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _channel.Signals.Count;
                }
            }
        }

        #endregion IChannel Members

        /// <summary>
        /// Builds a new wrapper on every call; WSignals keeps the first one, so this runs once per
        /// WSignals.
        /// </summary>
        private WSignal GetSignal(int signalIndex)
        {
            using (APILockingHelper.Lock)
            {
                return new WSignal(_facade, _device, _channel.Signals[signalIndex]);
            }
        }

        /// <summary>
        /// The signal collection of one WChannel, created in its constructor and kept for the
        /// channel's lifetime.
        /// </summary>
        internal class WSignals : ISignals
        {
            private WChannel _channel;

            /// <summary>
            /// Cached wrapper for index 0, null until the indexer is first read.
            /// </summary>
            private WSignal _signal;

            public WSignals(WChannel chan)
            {
                _channel = chan;

            }

            #region ISignals Members

            public ISignal this[int index]
            {
                get
                {
                    using (APILockingHelper.Lock)
                    {
                        // DAQx modules currently support only one single signal == 0.
                        if (0 != index)
                        {
                            return null;
                        }
                        if (_signal == null)
                        {
                            _signal = _channel.GetSignal(index);
                        }
                        return _signal;
                    }
                }
            }

            public int Count
            {
                get
                {
                    using (APILockingHelper.Lock)
                    {
                        // Reports at most one signal, matching the indexer, which serves only
                        // index 0.
                        return (_channel.SignalCount > 0) ? 1 : 0;
                    }
                }
            }

            #endregion ISignals Members
        }
    }
}
