// Stand-in for the vendor's Common API (Seldavik.Api.Common.Entities.ConnectionInfos): how a device is reached.
namespace Seldavik.Api.Common.Entities.ConnectionInfos
{
    public abstract class ConnectionInfo
    {
    }

    public class EthernetConnectionInfo : ConnectionInfo
    {
        public EthernetConnectionInfo(string ipAddress, int port)
        {
            IpAddress = ipAddress;
            Port = port;
        }

        public string IpAddress { get; private set; }

        public int Port { get; private set; }
    }

    /// <summary>A device streamed through the native streaming library: its Port is the streaming port.</summary>
    public class StreamingConnectionInfo : EthernetConnectionInfo
    {
        public StreamingConnectionInfo(string ipAddress, int streamingPort, int httpPort)
            : base(ipAddress, streamingPort)
        {
            StreamingPort = streamingPort;
            HttpPort = httpPort;
        }

        public int StreamingPort { get; private set; }

        public int HttpPort { get; private set; }
    }
}
