namespace Perception.CommonApi.APIWrapper.Interfaces
{
    public interface IChannel
    {
        ISignals Signals { get; }
        int SignalCount { get; }
        /// <summary>
        /// is Synchronous (EtherCAT Base Module)
        /// </summary>
        bool IsSynchronous { get; }
        /// <summary>
        /// is this channel enabled?
        /// </summary>
        bool Enabled { get; }
        /// <summary>
        /// Name of this channel
        /// </summary>
        string Name { get; }
    }
}
