namespace Perception.CommonApi.APIWrapper.Interfaces
{
    public interface ISignal
    {
        /// <summary>
        /// Return unit of the signal
        /// </summary>
        string YUnit { get; }
        /// <summary>
        /// Return abtast rate
        /// </summary>
        double Samplerate { get; }
        /// <summary>
        /// Get current values as IMeasurementValues
        /// </summary>
        /// <returns>IMeasurementValues of this signal</returns>
        IMeasurementValues GetValues();
        /// <summary>
        /// Add Signal to measurement
        /// </summary>
        void AddToMeasurement();
        /// <summary>
        /// remove signal from msr
        /// </summary>
        void RemoveFromMeasurement();
    }
}
