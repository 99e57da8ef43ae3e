/*
 * Defines the variable description and the abstract synchronization block that turns subscribed
 * inputs into synchronized output values. The expected call order is Create, Configure,
 * ConnectInputs, then Start. Create stores the manager and store, Configure rebuilds the
 * Synchronizer that owns the outputs, ConnectInputs subscribes every variable through a
 * DataSubscriber, and Start arms a one-shot timer. Each Synchronize call collects a section's
 * data, hands it to the Synchronizer and rearms the timer, so CalculateTimeOut fires once 3000 ms
 * pass without one. Dispose stops the timer, removes the outputs, disconnects the inputs and drops
 * the event handlers.
 */
using Perception.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using static Perception.RTFormulaDatabase.Synchronizer.DataSubscriber;

namespace Perception.RTFormulaDatabase.Synchronizer
{

    #region Variable

    /// <summary>
    /// Describes one input; all properties are read-only, and the block's configuration hands out
    /// copies of these.
    /// </summary>
    class Variable
    {
        public Variable(string name, object identifier, bool waveForm, bool createDataSource, bool excludeFromSubscription)
        {
            Name = name;
            Identifier = identifier;
            WaveForm = waveForm;
            CreateDataSource = createDataSource;
            ExcludeFromSubscription = excludeFromSubscription;
        }

        /// <summary>
        /// Name of the variable
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Identifier that process needs to identity this variable.
        /// </summary>
        public object Identifier { get; }
        /// <summary>
        /// Determines if the variable needs to be interpreted as a waveform or a sample.
        /// </summary>
        public bool WaveForm { get; }
        /// <summary>
        /// Tells if the variable needs a data source
        /// </summary>
        public bool CreateDataSource { get; }
        /// <summary>
        /// Tells if the variable is excluded from the subscription
        /// </summary>
        public bool ExcludeFromSubscription { get; }
    }

    #endregion

    /// <summary>
    /// Abstract base class for all synchronizationBlock implementations.
    /// </summary>
    abstract class SynchronizationBlock : ISynchronizationBlock, IDisposable
    {
        #region Constructor
        /// <summary>
        /// Name selects this block's variables in the variable store and is the group name under
        /// which its inputs are subscribed.
        /// </summary>
        public SynchronizationBlock(string name, string rootName)
        {
            Name = name;
            RootName = rootName;
        }

        ~SynchronizationBlock()
        {
            // Reaching the finalizer raises an assertion message, because Dispose suppresses
            // finalization; the non-disposing path that follows releases nothing.
            percLib32.PERC_ASSERT_FAILURE_MSG(string.Format("Finalizer called on SynchronizationBlock {0}", Name));
            Dispose(false);
        }
        #endregion

        #region Public members

        /// <summary>
        /// Gets an empty configuration. This configuration makes sense for synchronization blocks
        /// that do no synchronization, e. g. disabled or misconfigured RTFormula.
        /// </summary>
        /// <returns>directly returns an instance of the empty configuration</returns>
        public static ISynchronizationBlockConfiguration Disabled()
        {
            return Dynamic(new List<Variable>());
        }

        /// <summary>
        /// Gets a configuration for the synchronization block
        /// </summary>
        /// <param name="variables">Variables that are part of the synchronization block</param>
        /// <returns>directly returns an instance of the configuration
        /// for the synchronization block</returns>
        public static ISynchronizationBlockConfiguration Dynamic(List<Variable> variables)
        {
            // Each call builds a new configuration holding the variables in list order. An empty
            // list gives a block for which ConnectInputs subscribes nothing and Start arms no
            // timer.
            var config = new Configuration();

            foreach (var variable in variables)
            {
                config.AddVariable(variable);
            }
            return config;
        }

        public event ConfigurationChangedEventHandler ConfigurationChanged;

        public event CalculateTimeOutEventHandler CalculateTimeOut;

        protected IVariableStore VariableStore { get; private set; }

        protected ISubscriptionManager SubscriptionManager { get; private set; }

        #region ISynchronizationBlock implementation

        public string Name { get; private set; }

        public string RootName { get; private set; }

        /// <summary>
        /// Variables of this block in the variable store
        /// </summary>
        public VariableStoreVariables Variables
        {
            get
            {
                // Requires Create to have been called first; until then VariableStore is null.
                return VariableStore.Get(Name);
            }
        }

        public void Create(ISubscriptionManager subscriptionManager, IVariableStore variableStore)
        {
            VariableStore = variableStore;
            SubscriptionManager = subscriptionManager;
        }

        /// <summary>
        /// The old Synchronizer is disposed before the new configuration is stored, then a new one
        /// is built, and listeners are told last so they see finished outputs. A configuration not
        /// made by Dynamic or Disabled makes SetConfiguration throw ArgumentException after the old
        /// outputs were already removed.
        /// </summary>
        public void Configure(ISynchronizationBlockConfiguration configuration)
        {
            RemoveSynchronizedOutputVariables();
            SetConfiguration(configuration);
            CreateSynchronizedOutputVariables();
            OnConfigurationChanged();
        }

        public void ConnectInputs()
        {
            // Earlier subscriptions are dropped first, so calling this twice does not subscribe
            // the inputs twice.
            DisconnectInputs();

            if (m_Configuration != null && m_Configuration.Variables.Count() > 0)
            {
                m_DataCollector = new DataSubscriber(SubscriptionManager);
                m_DataCollector.ConnectInputs(m_Configuration.Variables, Name);
            }
        }


        public void Start()
        {
            StartUpdateTimer();
        }

        public void Synchronize(Section section, bool averageValues)
        {
            // Stopping the timer here and starting it again at the end means the timeout counts
            // from the most recent synchronization, not from the first start.
            m_Updater_Timer?.Stop();

            if (m_Configuration.Variables.Count() > 0)
            {
                CollectedData collectedData;

                collectedData = m_DataCollector?.CollectData(section);

                // Data is processed only when at least one input is subscribed, because
                // CollectData makes one entry per subscription.
                if (collectedData != null && collectedData.Count > 0)
                {
                    m_Synchronizer?.Process(section, collectedData, averageValues);
                }
            }
            m_Updater_Timer?.Start();
        }

        /// <summary>
        /// Before Configure, or after disposal, returns NaN and empty lists without calling the
        /// Synchronizer.
        /// </summary>
        public void GetSynchronizedOutput(out double timeStamp, out List<double> values, out List<string> names)
        {
            if (m_Synchronizer == null)
            {
                timeStamp = double.NaN;
                values = new List<double>();
                names = new List<string>();
            }
            else
            {
                m_Synchronizer.GetOutput(out timeStamp, out values, out names);
            }
        }

        public void Stop()
        {
            StopUpdateTimer();
        }

        public void DisconnectInputs()
        {
            // Unregisters every subscription and disposes the collector; the next ConnectInputs
            // creates a new one.
            if (m_DataCollector != null)
            {
                m_DataCollector.DisconnectInputs();
                m_DataCollector.Dispose();
                m_DataCollector = null;
            }
        }
        #endregion // ISynchronizationBlock implementation

        /// <summary>
        /// Cleans tidy disposing: 
        /// The update timer is stopped, the output variables are removed and the inputs are disconnected.
        /// Events are set to null.
        /// </summary>>
        public void
            Dispose()
        {
            // A second Dispose raises an assertion message and otherwise does nothing; the flag is
            // set before the cleanup runs.
            percLib32.PERC_ASSERT_ERROR(!m_Disposed, string.Format("SynchronizationBlock {0} already disposed", Name));

            if (!m_Disposed)
            {
                m_Disposed = true;
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        #endregion

        #region Protected members

        /// <summary>
        /// Disposal of the object.
        /// </summary>
        /// <param name="disposing">true if called from Dispose, false if called from Finalize</param>
        /// <remarks>Derived classes need to call base.Dispose(disposing) when overriding this method.</remarks>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is stopped and its handler detached first, before the outputs and
                // inputs it would work on are released.
                Stop();
                RemoveSynchronizedOutputVariables();
                DisconnectInputs();
                ConfigurationChanged = null;
                CalculateTimeOut = null;
            }
        }

        protected void ClearSynchronizedOutputVariables()
        {
            if (m_Synchronizer != null)
            {
                m_Synchronizer.ClearOutputVariables();
            }
        }

        protected virtual void OnConfigurationChanged()
        {
            ConfigurationChanged?.Invoke(this);
        }

        protected virtual void OnCalculateTimeOut()
        {
            CalculateTimeOut?.Invoke(this);
        }

        protected void RemoveVariable(OutputVariableBase variable)
        {
            VariableStore?.Remove(variable);
        }

        protected void ClearVariable(OutputVariableBase variable)
        {
            variable?.Clear();
        }
        #endregion

        #region Private members

        private void StopUpdateTimer()
        {
            if (m_Updater_Timer != null)
            {
                m_Updater_Timer.Elapsed -= m_Updater_Timer_Elapsed;
                m_Updater_Timer.Stop();
                m_Updater_Timer.Dispose();
            }
            m_Updater_Timer = null;
        }

        private void StartUpdateTimer()
        {
            // Arms only when variables are configured and no timer exists yet. AutoReset is false,
            // so each Start gives a single Elapsed after TIMEOUTTIME milliseconds.
            if (m_Configuration.Variables.Count() <= 0)
                return;
            if (m_Updater_Timer != null)
                return;
            m_Updater_Timer = new Timer();
            m_Updater_Timer.AutoReset = false;
            m_Updater_Timer.Interval = TIMEOUTTIME;
            m_Updater_Timer.Elapsed += m_Updater_Timer_Elapsed;
            m_Updater_Timer.Start();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no synchronizing object
        /// is set, so CalculateTimeOut handlers run there.
        /// </summary>
        private void m_Updater_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            OnCalculateTimeOut();
        }

        private void SetConfiguration(ISynchronizationBlockConfiguration configuration)
        {
            // Only the private Configuration type is accepted, because the block reads its
            // Variables directly.
            Configuration config = configuration as Configuration;
            if (config == null)
            {
                throw new ArgumentException();
            }
            m_Configuration = config;
        }

        private void RemoveSynchronizedOutputVariables()
        {
            if (m_Synchronizer != null)
            {
                m_Synchronizer.Dispose();
                m_Synchronizer = null;
            }
        }

        private void CreateSynchronizedOutputVariables()
        {
            if (m_Synchronizer != null)
            {
                m_Synchronizer.Dispose();
            }

            // The new Synchronizer gets the block's name, root name and variable store, removes
            // any outputs already present, and is then configured from copies of the variables.
            m_Synchronizer = new Synchronizer(Name, RootName, VariableStore);
            m_Synchronizer.RemoveOutputVariables();
            m_Synchronizer.Configure(m_Configuration.Variables);
        }
        #endregion

        /// <summary>
        /// Class that holds the information needed to calculate
        /// the synchronization block.
        /// </summary>
        private class Configuration : ISynchronizationBlockConfiguration
        {
            internal void AddVariable(Variable variable)
            {
                m_Variables.Add(variable);
            }

            /// <summary>
            /// Each enumeration yields fresh copies, so callers cannot change the stored list
            /// through the returned items. A Count() on this sequence walks and copies every
            /// variable.
            /// </summary>
            internal IEnumerable<Variable> Variables
            {
                get
                {
                    // make sure we return copies since the caller might modify the variables
                    foreach (var v in m_Variables)
                    {
                        yield return new Variable(v.Name, v.Identifier, v.WaveForm, v.CreateDataSource, v.ExcludeFromSubscription);
                    }
                }
            }
            private List<Variable> m_Variables = new List<Variable>();
        }



        private bool m_Disposed;
        private DataSubscriber m_DataCollector;
        private Synchronizer m_Synchronizer;
        private Timer m_Updater_Timer;
        private SynchronizationBlock.Configuration m_Configuration = new SynchronizationBlock.Configuration();
        /// <summary>
        /// Timeout in milliseconds, used as the interval of the one-shot update timer.
        /// </summary>
        internal const long TIMEOUTTIME = 3000;
    }
}
