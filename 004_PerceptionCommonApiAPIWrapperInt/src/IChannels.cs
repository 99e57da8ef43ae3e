namespace Perception.CommonApi.APIWrapper.Interfaces
{
    public interface IChannels
    {
        IChannel this[int index] { get; }
        /// <summary>
        /// Get number of Channels
        /// </summary>
        int Count { get; }
    }
}
