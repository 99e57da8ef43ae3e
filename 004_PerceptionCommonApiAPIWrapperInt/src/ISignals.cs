namespace Perception.CommonApi.APIWrapper.Interfaces
{
    //SignalEnumerator
    public interface ISignals
    {
        ISignal this[int index] { get; }
        /// <summary>
        /// Count all Signals contained by this Channel
        /// </summary>
        int Count { get; }
    }
}
