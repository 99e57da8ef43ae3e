using System.Collections.Generic;
using System.IO;
using RecordingInterface;

namespace Perception.Recording.Loader.Base
{
    /// <summary>
    /// A recording read from a file: its groups of recorders, a comment and the UTC start time.
    /// </summary>
    public class DataRecording : IRecording
    {
        private string m_Filename;
        private List<DataGroup> m_Groups = new List<DataGroup>();
        private int m_nYear;
        private int m_nDayOfYear;
        // NaN until a start time is set; recorders set theirs only while it is NaN.
        private double m_dTimeOfDay = double.NaN;

        public DataRecording(string Filename)
        {
            m_Filename = Filename;
            Comment = string.Empty;
        }

        public string Filename
        {
            get { return m_Filename; }
        }

        public virtual string Title
        {
            get { return Path.GetFileNameWithoutExtension(m_Filename); }
        }

        public string Comment { get; set; }

        /// <summary>
        /// The groups in the order they were added.
        /// </summary>
        public IList<DataGroup> Groups
        {
            get { return m_Groups.AsReadOnly(); }
        }

        public DataGroup AddGroup(string Name)
        {
            DataGroup group = new DataGroup(this, Name);
            m_Groups.Add(group);
            return group;
        }

        public void SetUTCTime(int Year, int DayOfYear, double TimeOfDay)
        {
            m_nYear = Year;
            m_nDayOfYear = DayOfYear;
            m_dTimeOfDay = TimeOfDay;
        }

        public void GetUTCTime(out int Year, out int DayOfYear, out double TimeOfDay)
        {
            Year = m_nYear;
            DayOfYear = m_nDayOfYear;
            TimeOfDay = m_dTimeOfDay;
        }
    }
}
