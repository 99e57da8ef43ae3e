// Stand-in for the vendor's Common API (Seldavik.Api.Common.Entities): a device a scan found, with its connectors.
using System.Collections.Generic;
using System.Linq;
using Seldavik.Api.Common.Core.DllInterfacing;
using Seldavik.Api.Common.Entities.Channels;
using Seldavik.Api.Common.Entities.ConnectionInfos;
using Seldavik.Api.Common.Entities.Connectors;

namespace Seldavik.Api.Common.Entities
{
    public class Device
    {
        public Device()
        {
            Connectors = new List<Connector>();
        }

        public string Name { get; set; }

        public string FirmwareVersion { get; set; }

        public string SerialNo { get; set; }

        public string Model { get; protected set; }

        public ConnectionInfo ConnectionInfo { get; set; }

        public List<Connector> Connectors { get; private set; }

        public bool IsConnected { get; internal set; }

        /// <summary>The plug-in that found the device; set by DaqEnvironment.Scan.</summary>
        internal IDevicePlugin Plugin { get; set; }

        public virtual string GetUniqueID()
        {
            return Model + ":" + SerialNo;
        }

        public List<Channel> GetAllChannels()
        {
            return Connectors.SelectMany(connector => connector.Channels).ToList();
        }
    }
}
