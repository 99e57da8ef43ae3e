/*
 * Holds one gateway entry: its name, address, streaming and HTTP ports, and a MAC address looked
 * up through the supplied resolver while the object is built. An entry counts as valid only when
 * the name, address and MAC are all non-empty.
 */
using Seldavik.Custom.Privalix.Helpers;


namespace Seldavik.Custom.Privalix
{
    class Configuration
    {
        public Configuration(string name, string address, int streamingPort, int httpPort, IMacResolver resolver)
        {
            this.Name = name;
            this.Address = address;
            this.StreamingPort = streamingPort;
            this.HttpPort = httpPort;
            // The lookup runs once, here, and whatever text the resolver returns is stored as is.
            this.MacAddress = resolver.GetMacAddress(address);
        }
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Address) && !string.IsNullOrEmpty(MacAddress);
            }
        }
        public string Name
        {
            get;
            private set;
        }

        public string Address
        {
            get;
            private set;
        }
        
        public string MacAddress
        {
            get;
            private set;
        }

        public int StreamingPort
        {
            get;
            private set;
        }

        public int HttpPort
        {
            get;
            private set;
        }

    }
}
