/*
 * Describes a connector as an indexed set of channels and a channel count.
 */
namespace Perception.CommonApi.APIWrapper.Interfaces
{
    public interface IConnector
    {
       IChannels Channels { get; }
       int ChannelCount { get; }
    }
}
