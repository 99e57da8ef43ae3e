/*
 * Connects an XMLReader to the recording framework as a COM-visible recorder. The constructor
 * creates the reader when the file exists and takes the start time from it. InitChannels creates
 * one XMLChannel per Y header, with the header index as channel ID, and InitData loads the data
 * and adds one sweep sized from the line count. Channel sample requests go through Waveform, which
 * serializes access to the reader with a lock.
 */
using RecordingInterface;
using System;
using System.Runtime.InteropServices;
namespace Perception.Recording.Loader.XML
{
    [ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class XMLRecorder : Perception.Recording.Loader.Base.DataRecorder, IDisposable
    {
        bool m_Valid;
        XMLReader m_Reader;
        XMLDataSweep m_xmlSweep;
        public string Comment
        {
            get { return m_strComment; }
            set { m_strComment = value; }
        }

        public bool Valid { get { return m_Valid; } }
        string m_strComment;
        public XMLReader Reader { get { return m_Reader; } }
        public XMLDataSweep XmlSweep { get { return m_xmlSweep; } }
        public XMLRecorder(string RecorderName, string Filename, Perception.Recording.Loader.Base.DataGroup Group)
            : base(RecorderName, Group)
        {
            TimeInfo = DataSourceTimeInfo.dstiHasTime;

            if (System.IO.File.Exists(Filename))
            {
                m_Reader = new XMLReader(Filename);
                m_strComment = m_Reader.XHeader.RecordingComment;
                SetRecordingTime();
            }
            else
                m_strComment = string.Empty;

            // Valid is set true whether or not the file exists, so XMLRecording always adds this
            // recorder to its group.
            m_Valid = true;
        }
        void SetRecordingTime()
        {
            int nYear, nUTCDay;
            double dTimeOfDay;
            Perception.Recording.Loader.Base.DataRecording dr = this.Recording as Perception.Recording.Loader.Base.DataRecording;
            dr.GetUTCTime(out nYear, out nUTCDay, out dTimeOfDay);
            // The time from the file is applied only when the recording has no start time yet,
            // which a NaN time of day shows.
            if (double.IsNaN(dTimeOfDay))
                dr.SetUTCTime(m_Reader.XHeader.Year, m_Reader.XHeader.nYearDay, m_Reader.XHeader.dTimeOfDay);
        }

        protected override void InitChannels()
        {
            if (m_Reader == null)
                return;
            if (m_Reader.YHeaders == null)
                return;
            for (int i = 0; i < m_Reader.YHeaders.Count; i++)
            {
                // The index i becomes the channel ID, which is the matrix column Waveform reads.
                XMLChannel c = new XMLChannel(this, m_Reader.YHeaders[i], i);
                AddChannel(c);
            }
        }

        protected override void InitData()
        {
            // Read data from the XML log file.
            m_Reader.ReadData();

            // Create a sweep.
            m_xmlSweep = new XMLDataSweep(m_Reader.XHeader.X0, m_Reader.XHeader.XStep, m_Reader.XHeader.SampleCount);

            // The trigger sits at X0, but never below 0; the reader sets X0 to 0.
            if (m_Reader.XHeader.X0 < 0)
                m_xmlSweep.SetTriggerInfo(0.0, TriggerSourceInfo.tsiUnknown);
            else
                m_xmlSweep.SetTriggerInfo(m_Reader.XHeader.X0, TriggerSourceInfo.tsiUnknown);

            AddSweep(DataSourceSelect.dssCurvePoints, m_xmlSweep);
        }

        public void Waveform(XMLChannel Channel, Perception.Recording.Loader.Base.DataSweep Sweep, int FirstSample, int ResultCount, out object Data)
        {
            // The lock keeps concurrent sample requests from different channels from running in
            // the reader at the same time.
            lock (m_MyLock)
            {
                Data = null;
                m_Reader.Waveform(Channel.ChannelID, FirstSample, ResultCount, out Data);
            }

        }

        /// <summary>
        /// Rereads the live file under the same lock, so it can't change the data during a Waveform read.
        /// </summary>
        internal bool ReadDataAgain()
        {
            lock (m_MyLock)
                return m_Reader.ReadDataAgain(this);
        }
        /// <summary>
        /// A single lock object is shared by all channels of this recorder and by the reread.
        /// </summary>
        object m_MyLock = new object();


        #region IDisposable
        public void Dispose() { /* does not do anything */ }
        #endregion
    }

}
