using RecordingInterface;

namespace Perception.Recording.Loader
{
    /// <summary>
    /// Base of the loader plug-ins: each loader scores a file name, loads it and names its file type.
    /// </summary>
    public abstract class DataRecordingLoader : IRecordingLoader
    {
        public abstract int CanLoadRecording(string Name);
        public abstract IRecording LoadRecording(string Name);
        public abstract string Description { get; }
        public abstract string Extension { get; }
    }
}
