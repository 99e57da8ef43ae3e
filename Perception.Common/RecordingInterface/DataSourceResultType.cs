namespace RecordingInterface
{
    /// <summary>
    /// The type of the values a waveform request returns.
    /// </summary>
    public enum DataSourceResultType
    {
        typeDouble,
        typeFloat,
    }
}
