using RecordingInterface;

namespace Perception.Recording.Loader.Base
{
    /// <summary>
    /// A recorder of a group: its channels and sweeps. A derived recorder creates them in InitChannels
    /// and InitData, which run once, when Channels or Sweeps is first used.
    /// </summary>
    public abstract class DataRecorder
    {
        private DataCollection<DataChannel> m_Channels = new DataCollection<DataChannel>();
        private DataCollection<DataSweep> m_Sweeps = new DataCollection<DataSweep>();
        private bool m_bInitialised;
        private object m_InitLock = new object();

        protected DataRecorder(string Name, DataGroup Group)
        {
            this.Name = Name;
            this.Group = Group;
        }

        public string Name { get; private set; }

        public DataGroup Group { get; private set; }

        /// <summary>
        /// The recording of the recorder's group, already known while the derived constructor runs.
        /// </summary>
        public IRecording Recording
        {
            get { return Group.Recording; }
        }

        public DataSourceTimeInfo TimeInfo { get; protected set; }

        public DataCollection<DataChannel> Channels
        {
            get
            {
                Init();
                return m_Channels;
            }
        }

        public DataCollection<DataSweep> Sweeps
        {
            get
            {
                Init();
                return m_Sweeps;
            }
        }

        protected abstract void InitChannels();

        protected abstract void InitData();

        protected void AddChannel(DataChannel Channel)
        {
            m_Channels.Add(Channel);
        }

        protected void AddSweep(DataSourceSelect Source, DataSweep Sweep)
        {
            Sweep.Source = Source;
            m_Sweeps.Add(Sweep);
        }

        private void Init()
        {
            lock (m_InitLock)
            {
                if (m_bInitialised)
                    return;
                m_bInitialised = true;
                InitChannels();
                InitData();
            }
        }
    }
}
