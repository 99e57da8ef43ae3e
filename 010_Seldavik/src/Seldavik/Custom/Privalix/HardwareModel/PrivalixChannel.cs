using Seldavik.Api.Common.Entities.Channels;

namespace Seldavik.Custom.Privalix.HardwareModel
{
    /// <summary>
    /// A channel of a gateway, holding one signal
    /// </summary>
    internal class PrivalixChannel : Channel
    {
    }
}
