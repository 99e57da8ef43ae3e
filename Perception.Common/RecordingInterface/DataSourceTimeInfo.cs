namespace RecordingInterface
{
    /// <summary>
    /// How a data source relates its samples to time.
    /// </summary>
    public enum DataSourceTimeInfo
    {
        /// <summary>the samples lie on a time axis</summary>
        dstiHasTime,
        /// <summary>the source maps its samples to time explicitly</summary>
        eDataSourceExplicitTimeMap,
    }
}
