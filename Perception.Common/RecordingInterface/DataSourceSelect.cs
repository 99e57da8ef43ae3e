namespace RecordingInterface
{
    /// <summary>
    /// The kind of data a sweep of a recorder holds.
    /// </summary>
    public enum DataSourceSelect
    {
        /// <summary>recorded sweep of sampled data</summary>
        SWEEPRECORDED,
        /// <summary>points of a curve, one per logged line</summary>
        dssCurvePoints,
    }
}
