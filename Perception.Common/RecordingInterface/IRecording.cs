namespace RecordingInterface
{
    /// <summary>
    /// A recording as a loader hands it to the host.
    /// </summary>
    public interface IRecording
    {
        string Filename { get; }
        string Title { get; }
        string Comment { get; }

        /// <summary>
        /// Start of the recording in UTC: year, day of the year (1 = January 1st) and seconds since midnight.
        /// The time of day is NaN while no start time is set.
        /// </summary>
        void GetUTCTime(out int Year, out int DayOfYear, out double TimeOfDay);
    }
}
