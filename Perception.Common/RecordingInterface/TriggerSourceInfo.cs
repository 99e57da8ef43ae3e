namespace RecordingInterface
{
    /// <summary>
    /// What set the trigger of a sweep.
    /// </summary>
    public enum TriggerSourceInfo
    {
        tsiUnknown,
    }
}
