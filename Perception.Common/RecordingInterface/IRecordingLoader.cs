namespace RecordingInterface
{
    /// <summary>
    /// A loader plug-in: the host asks every loader how well it can open a file (0 = not at all),
    /// takes the one with the highest score and lets it load the recording.
    /// </summary>
    public interface IRecordingLoader
    {
        int CanLoadRecording(string Name);
        IRecording LoadRecording(string Name);
        string Description { get; }
        string Extension { get; }
    }
}
