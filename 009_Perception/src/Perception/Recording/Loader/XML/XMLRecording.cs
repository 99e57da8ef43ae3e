/*
 * Represents one log file as a recording with a single group and a single recorder, and keeps it
 * live while the logger appends. A FileSystemWatcher reports writes to the file, and each report
 * starts a one-shot timer unless one is already pending. After a second, the timer callback
 * rereads the file through XMLReader.ReadDataAgain and notifies every channel marked as changed or
 * added. m_bBusy and m_bTimerStarted limit this to one pending reread at a time, and Dispose
 * detaches the watcher and drops the recorder and group.
 */
using RecordingInterface;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
namespace Perception.Recording.Loader.XML
{

    [ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class XMLRecording : Perception.Recording.Loader.Base.DataRecording, IDisposable
    {
        Perception.Recording.Loader.Base.DataGroup m_Group; // for a x Y * recording the data structure is maintained in Group
        FileSystemWatcher m_FileSystemWatcher;
        XMLRecorder m_Recorder;
        TimerCallback m_TimerCallBack;
        Timer m_Timer;
        bool m_bAlreadyDisposed = false;
        bool m_bBusy = false;
        bool m_bTimerStarted = false;
        readonly object m_TimerLock = new object();

        public XMLRecording(string strFile)
            : base(strFile)
        {
            m_TimerCallBack = new TimerCallback(aTimerCallMethod);

            // When the file does not exist, no group, recorder or watcher is created.
            if (!File.Exists(Filename))
                return;

            m_Group = base.AddGroup("Group1");

            LoadXMLData(strFile);

            InitFileSystemWatcher();
        }
        private void LoadXMLData(string strFullFilename)
        {
            string aFileName = "Logfile";
            m_Recorder = new XMLRecorder(aFileName, strFullFilename, m_Group);
            if (m_Recorder.Valid)   // if Reader is valid when all data are set again, Valid Property has to be adapted
            {
                Comment = m_Recorder.Comment;
                m_Group.AddRecorder(m_Recorder);
            }
            else
            {
                if (m_Recorder != null)
                {
                    m_Recorder.Dispose();
                    m_Recorder = null;
                }
            }

        }

        public override string Title
        {
            get
            {
                return Path.GetFileNameWithoutExtension(Filename);
            }
        }

        void InitFileSystemWatcher()
        {
            if (!File.Exists(Filename))
                return;

            m_FileSystemWatcher = new FileSystemWatcher();

            m_FileSystemWatcher.Path = Path.GetDirectoryName(Filename);
            m_FileSystemWatcher.Filter = Path.GetFileName(Filename);
            // Only LastWrite changes to this one file in its directory raise Changed.
            m_FileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
            m_FileSystemWatcher.IncludeSubdirectories = false;
            m_FileSystemWatcher.EnableRaisingEvents = true;
            HookToFileSystemWatcher();
        }

        private void HookToFileSystemWatcher()
        {
            if (m_FileSystemWatcher != null)
            {
                m_FileSystemWatcher.Changed += new FileSystemEventHandler(FileSystemWatcher_Changed);
            }
        }
        private void UnHookFromFileSystemWatcher()
        {
            if (m_FileSystemWatcher == null)
                return;
            try
            {
                m_FileSystemWatcher.Changed -= new FileSystemEventHandler(FileSystemWatcher_Changed);
            }
            catch { }
        }

        private void FileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // A Changed event that arrives while another is being handled is dropped, since the
            // reread being scheduled covers it.
            if (m_bBusy)
                return;
            try
            {
                m_bBusy = true;


                // The paths are compared as plain strings, so an event counts only when its full
                // path matches Filename exactly.
                if (e.FullPath == Filename)
                {
                    // While a timer is pending, further writes start nothing, because the single
                    // reread reads the whole file anyway.
                    if ((m_Recorder != null) && (!m_bTimerStarted))
                        StartTimer();
                }
            }
            finally
            {
                m_bBusy = false;
            }
        }

        // live logging
        // anytime the logfile is changed, we want to wait 1 sec before reading the file, in case we are in the middle writing the file
        private void StartTimer()
        {
            lock (m_TimerLock)
            {
                m_bTimerStarted = true;
                // Dispose existing timer if it exists.
                if (m_Timer != null)
                {
                    m_Timer.Dispose();
                    m_Timer = null;
                }
                // A due time of 1000 ms with an infinite period makes the timer fire once, one second
                // after the write that started it.
                m_Timer = new Timer(m_TimerCallBack, null, 1000, Timeout.Infinite);
            }
        }
        private void aTimerCallMethod(object stateObject)
        {
            Timer aFiredTimer;
            lock (m_TimerLock)
            {
                aFiredTimer = m_Timer;
                // Cleared before the reread, so a write during the reread starts a new timer.
                m_bTimerStarted = false;
            }
            XMLRecorder aRecorder = m_Recorder;
            if (aRecorder == null)
                return;
            // read datafile and check changes in the logging buffers
            // any change will be notfied for resfreshing display
            if (aRecorder.ReadDataAgain())
            {
                // experimental sleep of 500ms to avoid a crash in live mode
                Thread.Sleep(500);
                // Both flags lead to the same NotifyDataChanged call, so a channel marked both
                // changed and added is notified twice.
                foreach (var x in aRecorder.Channels)
                {
                    var aXmlChannel = x as Perception.Recording.Loader.Base.DataChannel as XMLChannel;
                    if (aXmlChannel != null)
                    {
                        if (aXmlChannel.bDataChanged)
                            aXmlChannel.NotifyDataChanged();
                        if (aXmlChannel.bDataAdded)
                            aXmlChannel.NotifyDataChanged();
                    }
                }
            }

            // The timer is disposed after firing, unless a later write has already replaced it.
            lock (m_TimerLock)
            {
                if ((m_Timer != null) && (m_Timer == aFiredTimer))
                {
                    m_Timer.Dispose();
                    m_Timer = null;
                }
            }
        }

        #region IDisposable
        ~XMLRecording() { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool IsDisposing)
        {
            // The flag makes repeated Dispose calls, or Dispose followed by the finalizer, do
            // nothing.
            if (m_bAlreadyDisposed) return;
            lock (m_TimerLock)
            {
                if (m_Timer != null)
                {
                    m_Timer.Dispose();
                    m_Timer = null;
                }
            }
            if (m_Recorder != null)
            {
                m_Recorder.Dispose();
                m_Recorder = null;
            }

            if (m_Group != null)
            {
                m_Group = null;
            }

            if (m_FileSystemWatcher != null)
            {
                // The handler is detached before the watcher is disposed, so no further events
                // reach this object.
                UnHookFromFileSystemWatcher();
                m_FileSystemWatcher.Dispose();
                m_FileSystemWatcher = null;
            }

            m_bAlreadyDisposed = true;
        }
        #endregion
    }
}
