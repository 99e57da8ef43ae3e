/*
 * Wraps a library Device found by a scan and reads its identity, connection and layout data under
 * the shared lock. Connect runs a fresh scan, finds the device again by the unique ID captured at
 * construction, and replaces the stored object with the new one before connecting through the
 * facade. Any problem the library reports counts as a failure and turns into a logged COMException
 * that reaches the caller. The connector collection exists only between a successful Connect and
 * the next Disconnect, and it caches connector wrappers per index. Subnet mask, gateway and MAC
 * address are not read from the device.
 */
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Entities.ConnectionInfos;
using Seldavik.Api.Common.Entities.Problems;
using Perception.CommonApi.APIWrapper.Helpers;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Win32;
using Perception.Win32.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Perception.CommonApi.APIWrapper
{
    /// <summary>
    /// Device abstraction
    /// </summary>
    internal class WDevice : IDevice
    {
        /// <summary>
        /// Shared with every connector, channel and signal wrapper created below this device.
        /// </summary>
        private ICommonApiFacade _facade;

        /// <summary>
        /// Child connectors of the device
        /// </summary>
        private WConnectors _connectors;

        /// <summary>
        /// Replaced by Connect with the freshly scanned object of the same unique ID, so later
        /// property reads use that object.
        /// </summary>
        private Device _device;

        /// <summary>
        /// Initial UniqueID of the device
        /// </summary>
        private string _UniqueID;

        /// <summary>
        /// Creates a new DaqDevice including channels and signals
        /// </summary>
        /// <param name="device">SELDAVIKDaqNetAPI DaqDevice that is mapped to a IDevice</param>
        public WDevice(ICommonApiFacade facade, Device device)
        {
            _facade = facade;
            _device = device;
            // Captured once so that Connect can find this device in a new scan even after _device
            // has been replaced.
            _UniqueID = _device.GetUniqueID();
        }

        #region IDevice Members

        /// <summary>
        /// Concatenating with string.Empty turns a null library name into an empty string, so
        /// callers never receive null here.
        /// </summary>
        public string Name
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    // Without the devicetype (MSX, DAQp) the SELDAVIKDaqNetAPI
                    // sends "" to the user, which caused a customer issue.
                    return string.Empty + _device.Name;
                }
            }
        }

        public string FirmwareVersion
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _device.FirmwareVersion;
                }
            }
        }

        public string SerialNumber
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _device.SerialNo;
                }
            }
        }

        public string ModuleType
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _device.Model;
                }
            }
        }

        public string IpAddress
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    EthernetConnectionInfo ethernetInfo = _device.ConnectionInfo as EthernetConnectionInfo;
                    return ethernetInfo != null ? ethernetInfo.IpAddress : null;
                }
            }
        }

        public int Port
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    EthernetConnectionInfo ethernetInfo = _device.ConnectionInfo as EthernetConnectionInfo;
                    return ethernetInfo != null ? ethernetInfo.Port : 0;
                }
            }
        }

        /// <summary>
        /// Subnet mask, gateway and MAC address are not taken from the library; these getters
        /// always return an empty string.
        /// </summary>
        public String SubNetMask
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Read again from the current _device each time, unlike _UniqueID, which is fixed at
        /// construction.
        /// </summary>
        public string UUID
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _device.GetUniqueID();
                }
            }
        }

        public String GateWay
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// MACAddress
        /// </summary>
        public string MacAddress
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Counts every channel of the device through GetAllChannels instead of adding up the
        /// connector counts.
        /// </summary>
        public int ChannelCount
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _device.GetAllChannels().Count;
                }
            }
        }

        /// <summary>
        /// Null until Connect succeeds and null again after Disconnect, so callers must connect
        /// before browsing.
        /// </summary>
        public IConnectors Connectors
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _connectors;
                }
            }
        }

        public int ConnectorCount
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _device.Connectors.Count;
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                using (APILockingHelper.Lock)
                {
                    return _device.IsConnected;
                }
            }
        }

        public bool Connect()
        {
            using (APILockingHelper.Lock)
            {
                // A COMException is logged and rethrown to the caller; any other exception is only
                // logged, and Connect then returns false.
                try
                {
                    _device = GetCurrentDevice(_UniqueID);
                    List<Problem> problems;
                    // A true result still counts as a failure when any problem is reported; the
                    // text then reads "Connect failed: " followed by the first problem's message.
                    if (!_facade.Connect(_device, out problems) || (problems != null && problems.Count > 0))
                    {
                        string connectFailed = "Connect failed";
                        if (problems != null && problems.Count > 0)
                        {
                            connectFailed += String.Format(": {0}", problems[0].Message);
                        }
                        percLib32.PERC_LOG(connectFailed, percLib32.PercLogCategory.Error);
                        throw new COMException(connectFailed, -2130299381);
                    }

                    // Each successful connect starts a new connector cache, so wrappers from an
                    // earlier connection are not reused.
                    _connectors = new WConnectors(this);
                    return true;
                }
                catch (COMException comEx)
                {
                    Logger.LogException(comEx);
                    throw comEx;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
                return false;
            }
        }

        public void Disconnect()
        {
            using (APILockingHelper.Lock)
            {
                try
                {
                    // The connectors are dropped before the facade call, so they are gone even if
                    // the disconnect throws; exceptions are logged and not rethrown.
                    _connectors = null;
                    _facade.Disconnect(_device);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }

        #endregion IDevice Members

        /// <summary>
        /// Takes no lock itself; it is called only from the WConnectors indexer, which holds it.
        /// </summary>
        private IConnector GetConnector(int n)
        {
            return new WConnector(_facade, _device, _device.Connectors[n]);
        }

        /// <summary>
        /// Matches with a case-sensitive, culture-sensitive String.Compare and falls back to the
        /// current _device when the scan returns null or finds no match.
        /// </summary>
        private Device GetCurrentDevice(string requestedUniqueID)
        {
            // Rescan to make sure the device object is up to date, i.e. the channel domain is correctly set after changing it.
            List<Device> scannedDevices = _facade.Scan();
            if (scannedDevices != null)
            {
                foreach (Device current in scannedDevices)
                {
                    if (String.Compare(current.GetUniqueID(), requestedUniqueID) == 0)
                    {
                        return current;
                    }
                }
            }
            return _device; // Scan didn't find any new devices
        }

        /// <summary>
        /// Connector collection of one connected WDevice; wrappers are built on first access to an
        /// index and then kept for the life of this collection.
        /// </summary>
        internal class WConnectors : IConnectors
        {
            private WDevice _device;

            /// <summary>
            /// Containes all connectors that have been accessed sofar
            /// </summary>
            private Dictionary<int, IConnector> _connectors = new Dictionary<int, IConnector>();

            public WConnectors(WDevice dev)
            {
                _device = dev;
            }

            #region IConnectors Members

            public IConnector this[int index]
            {
                get
                {
                    using (APILockingHelper.Lock)
                    {
                        // Out-of-range indexes return null and are not added to the cache.
                        if (index < 0 || index >= Count)
                        {
                            return null;
                        }

                        //Implement access optimization here, so that all connectors that have been accessed
                        //sofar will be accessed without csFactory access (and thus more quickly)
                        if (!_connectors.ContainsKey(index))
                        {
                            // Entries are never removed; a reconnect replaces the whole collection
                            // instead.
                            _connectors[index] = _device.GetConnector(index);
                        }

                        return _connectors[index];
                    }
                }
            }

            /// <summary>
            /// Read live from the device, so it follows the library's connector list even after
            /// wrappers are cached.
            /// </summary>
            public int Count
            {
                get
                {
                    using (APILockingHelper.Lock)
                    {
                        return _device.ConnectorCount;
                    }
                }
            }

            #endregion IConnectors Members
        }

    }
}
