namespace Perception.CommonApi.APIWrapper.Interfaces
{
    public interface IMeasurementValues
    {
        bool OverrunOccured { get; }
        /// <summary>
        /// Number of Samples
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Starttime of Measurement as Ticks
        /// </summary>
        double StartTime { get; }
        /// <summary>
        /// Endtime of Measurement ass Ticks
        /// </summary>
        double EndTime { get; }
        /// <summary>
        /// Array of Values
        /// </summary>
        double[] Values { get; }
        /// <summary>
        /// Array of Time stamps
        /// </summary>
        double[] TimeStamps { get; }
        /// <summary>
        /// Returns a time relative to the start of measurement
        /// </summary>
        /// <param name="dRelativeOffset">offset in ticks for start of msr</param>
        /// <returns>list of corrected timestamps</returns>
        double[] GetCorrectedTimestamps(double dRelativeOffset);
    }
}
