using Seldavik.Api.Common.Entities.Signals;

namespace Seldavik.Custom.Privalix.HardwareModel
{
    /// <summary>
    /// A signal of a gateway: SignalReference is its signal path in the streaming library
    /// </summary>
    internal class PrivalixSignal : Signal
    {
        public string SignalReference { get; set; }

        public bool IsMeasurable { get; set; }

        public string Unit { get; set; }

        public override string GetUniqueID()
        {
            return this.SignalReference;
        }
    }
}
