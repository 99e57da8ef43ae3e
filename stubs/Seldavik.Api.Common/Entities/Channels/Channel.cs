// Stand-in for the vendor's Common API (Seldavik.Api.Common.Entities.Channels): a channel of a connector.
using System.Collections.Generic;
using Seldavik.Api.Common.Entities.Signals;

namespace Seldavik.Api.Common.Entities.Channels
{
    public class Channel
    {
        public Channel()
        {
            Signals = new List<Signal>();
        }

        public string Name { get; set; }

        public int Position { get; set; }

        public int ConnectorPosition { get; set; }

        public List<Signal> Signals { get; private set; }
    }
}
