/*
 * Wraps one library connector of a device and exposes its channels. The nested WChannels
 * collection checks each index against the live library channel count and returns null when it is
 * out of range. Every valid read builds a new WChannel, so nothing is cached here, and two reads
 * of the same index give separate objects, each with its own signal cache.
 */
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Entities.Connectors;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Win32.Helpers;

namespace Perception.CommonApi.APIWrapper
{
    internal class WConnector : IConnector
    {
        /// <summary>
        /// Passed on to every WChannel so that signals further down can reach the measurement.
        /// </summary>
        private ICommonApiFacade _facade;
        private WChannels _channels;

        private Connector _connector;
        private Device _device;

        public WConnector(ICommonApiFacade facade, Device device, Seldavik.Api.Common.Entities.Connectors.Connector connector)
        {
            _facade = facade;
            _device = device;
            _connector = connector;
            _channels = new WChannels(this);
        }

        #region IConnector Members

        public IChannels Channels
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _channels;
                }
            }
        }

        public int ChannelCount
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _connector.Channels.Count;
                }
            }
        }

        #endregion IConnector Members

        /// <summary>
        /// Takes no lock itself; its only caller, the WChannels indexer, already holds it.
        /// </summary>
        private WChannel GetChannel(int n)
        {
            return new WChannel(_facade, _device, _connector.Channels[n]);
        }

        internal class WChannels : IChannels
        {
            private WConnector _connector;

            public WChannels(WConnector con)
            {
                _connector = con;
            }

            #region IChannels Members

            public IChannel this[int index]
            {
                get
                {
                    using (APILockingHelper.Lock)
                    {
                        // Out-of-range indexes, including negative ones, give null instead of an
                        // exception.
                        if (index < 0 || index >= Count)
                        {
                            return null;
                        }
                        // A new wrapper on every access; callers that need the same object must
                        // keep the returned reference.
                        return _connector.GetChannel(index);
                    }
                }
            }

            public int Count
            {
                get
                {
                    using (APILockingHelper.Lock)
                    {
                        return _connector.ChannelCount;
                    }
                }
            }

            #endregion IChannels Members
        }

    }
}
