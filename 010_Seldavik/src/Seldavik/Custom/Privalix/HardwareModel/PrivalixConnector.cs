using Seldavik.Api.Common.Entities.Connectors;

namespace Seldavik.Custom.Privalix.HardwareModel
{
    /// <summary>
    /// The one connector of a gateway, holding a channel for each streamed signal
    /// </summary>
    internal class PrivalixConnector : Connector
    {
    }
}
