namespace Perception.CommonApi.APIWrapper.Interfaces
{
    public interface IConnectors
    {
        IConnector this[int index] { get; }
        /// <summary>
        /// Get number of Connectors
        /// </summary>
        int Count { get; }
    }
}
