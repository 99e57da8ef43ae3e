/*
 * A named set of recorders tied to the recording that created it; the constructor is internal, so
 * DataRecording.AddGroup is the way in.
 */
using System.Collections.Generic;

namespace Perception.Recording.Loader.Base
{
    /// <summary>
    /// A named group of recorders within a recording.
    /// </summary>
    public class DataGroup
    {
        private List<DataRecorder> m_Recorders = new List<DataRecorder>();

        internal DataGroup(DataRecording Recording, string Name)
        {
            this.Recording = Recording;
            this.Name = Name;
        }

        public DataRecording Recording { get; private set; }

        public string Name { get; private set; }

        public IList<DataRecorder> Recorders
        {
            // A read-only view over the live list, so later AddRecorder calls show through it.
            get { return m_Recorders.AsReadOnly(); }
        }

        public void AddRecorder(DataRecorder Recorder)
        {
            m_Recorders.Add(Recorder);
        }
    }
}
