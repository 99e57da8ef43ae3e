// Stand-in for the vendor's Common API (Seldavik.Api.Common.Entities.Connectors): a connector of a device.
using System.Collections.Generic;
using Seldavik.Api.Common.Entities.Channels;

namespace Seldavik.Api.Common.Entities.Connectors
{
    public class Connector
    {
        public Connector()
        {
            Channels = new List<Channel>();
        }

        public int Position { get; set; }

        public List<Channel> Channels { get; private set; }
    }
}
