namespace RecordingInterface
{
    /// <summary>
    /// A source of data of the data manager: its samples between two times come as IDataSegments.
    /// </summary>
    public interface IDataSrc
    {
        /// <summary>Sets segments to the IDataSegments holding the samples from startTime to endTime.</summary>
        void Data(double startTime, double endTime, ref object segments);

        DataSourceTimeInfo TimeInfo { get; }

        string YUnit { get; }
    }
}
