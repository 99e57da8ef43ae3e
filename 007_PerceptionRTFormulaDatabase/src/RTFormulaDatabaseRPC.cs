/*
 * Answers remote callback requests for the real-time formula database. Two commands start and stop
 * collecting scalar formula results, and two items return the latest synchronized values and their
 * names. Starting builds a fresh chain of variable store, subscription factory, subscription
 * manager and synchronization block. It configures the block with one variable per enabled,
 * stored, scalar formula and starts both the block and the manager. Data events from the manager
 * and timeout events from the block both lead into the block's Synchronize, and the Get items read
 * its output. The four objects live in fields that are replaced together on start and released
 * together on stop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Perception.RPC_Callback;
using Perception.RTFormulaDatabase.Synchronizer;
using Perception.Win32;

namespace Perception.RTFormulaDatabase
{
    internal class RTFormulaDatabaseRPC : IRPC_CallbackHandler, IDisposable
    {
        /// <summary>
        /// Registers itself with the callback manager when one is given; with a null manager the
        /// instance is never registered and Dispose has nothing to undo.
        /// </summary>
        internal RTFormulaDatabaseRPC(IRPC_CallbackManager rpcCallbackManager)
        {
            m_RPC_CallbackManager = rpcCallbackManager;

            if (m_RPC_CallbackManager != null)
            {
                m_RPC_CallbackManager.RegisterHandler(this);
            }
        }

        /// <summary>
        /// The finalizer passes false, which skips unregistering, so the handler is removed from
        /// the manager only by an explicit Dispose.
        /// </summary>
        ~RTFormulaDatabaseRPC()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_RPC_CallbackManager?.UnregisterHandler(this);
            }
        }

        public IEnumerable<RPC_CallBackItem> SupportedItems
        {
            get
            {
                return new[]
                {
                RPC_CallBackItem.RTFD_UPDATE_NAMES,
                RPC_CallBackItem.RTFD_UPDATE_VALUES,
            };
            }
        }

        public IEnumerable<RPC_CallBackCommand> SupportedCommands
        {
            get
            {
                return new[]
                {
                RPC_CallBackCommand.RTFD_START_SYNCHRONIZATION,
                RPC_CallBackCommand.RTFD_STOP_SYNCHRONIZATION,
            };
            }
        }

        /// <summary>
        /// Items outside SupportedItems raise an assertion message and are ignored. Supported ones
        /// are dispatched; the default branch is reached only if SupportedItems gains an item
        /// without a matching case.
        /// </summary>
        public RPC_CallbackResult GetItem(RPC_CallBackItem item, ref object value)
        {
            if (!SupportedItems.Contains(item))
            {
                percLib32.PERC_ASSERT_FAILURE_MSG($"RTFormulaDatabase: GetItem called for unsupported item {item}");
                return RPC_CallbackResult.IGNORED;
            }
            switch (item)
            {
                case RPC_CallBackItem.RTFD_UPDATE_NAMES: return GetNames(ref value);
                case RPC_CallBackItem.RTFD_UPDATE_VALUES: return GetValues(ref value);

                default: return RPC_CallbackResult.IGNORED;
            }
        }

        public RPC_CallbackResult SetItem(RPC_CallBackItem item, object value)
        {
            return RPC_CallbackResult.IGNORED;
        }

        /// <summary>
        /// Runs a start or stop command and sets value to null for every supported command, so
        /// callers get no payload back from either.
        /// </summary>
        public RPC_CallbackResult PerformCommand(RPC_CallBackCommand item, ref object value)
        {
            if (!SupportedCommands.Contains(item))
            {
                percLib32.PERC_ASSERT_FAILURE_MSG($"RTFormulaDatabase: PerformCommand called for unsupported item {item}");
                return RPC_CallbackResult.IGNORED;
            }
            RPC_CallbackResult result;
            switch (item)
            {
                case RPC_CallBackCommand.RTFD_START_SYNCHRONIZATION: result = StartSyncRTFDB(); break;
                case RPC_CallBackCommand.RTFD_STOP_SYNCHRONIZATION: result = StopSyncRTFDB(); break;

                default:
                    result = RPC_CallbackResult.IGNORED;
                    break;
            }
            value = null;
            return result;
        }

        /// <summary>
        /// Returns the latest values with the time stamp put in front, so element 0 is the time and
        /// element i+1 belongs to name i from GetNames. Example: two formulas reading 1.5 and 2.0
        /// at time 10 give [10, 1.5, 2.0]. Before a start, value is left unchanged and the call
        /// still reports success.
        /// </summary>
        private RPC_CallbackResult GetValues(ref object value)
        {
            if (m_Variables == null)
                return RPC_CallbackResult.SUCCEEDED;
            double timeStamp = double.NaN;
            List<double> values = null;
            List<String> names = null;
            m_SynchronizationBlock.GetSynchronizedOutput(out timeStamp, out values, out names);

            values?.Insert(0, timeStamp);

            value = values?.ToArray();

            return RPC_CallbackResult.SUCCEEDED;
        }

        /// <summary>
        /// Returns the variable names in the same order as the values from GetValues; without a
        /// running block value is left unchanged.
        /// </summary>
        private RPC_CallbackResult GetNames(ref object value)
        {
            if (m_SynchronizationBlock == null)
                return RPC_CallbackResult.SUCCEEDED;

            double timeStamp = double.NaN;
            List<double> values = null;
            List<String> names = null;
            m_SynchronizationBlock.GetSynchronizedOutput(out timeStamp, out values, out names);
            value = names?.ToArray();

            return RPC_CallbackResult.SUCCEEDED;
        }

        private RPC_CallbackResult StartSyncRTFDB()
        {
            // Any earlier synchronization is torn down first, so a repeated start rebuilds
            // everything instead of stacking subscriptions and handlers.
            StopSyncRTFDB();

            m_Variables = new VariableStore();
            m_SubscriptionFactory = new SubscriptionFactory();
            m_SubscriptionManager = new SubscriptionManager(m_SubscriptionFactory, 10);

            m_SubscriptionManager.ModifySubscriptionLength(0.05, 0.05);
            m_SubscriptionManager.SampleRate = 100000;
            m_SubscriptionManager.DataAvailable += m_SubscriptionManager_DataAvailable;
            m_SynchronizationBlock = new UserFormulasSynchronizationBlock();

            // The block keeps the manager and the store given here; it uses the manager later in
            // ConnectInputs to subscribe its inputs.
            m_SynchronizationBlock.Create(m_SubscriptionManager, m_Variables);

            ReadOnlyCollection<RTFormulas> allFormulas = RTFormulasManager.Instance.GetFormulas();

            List<Variable> variables = new List<Variable>();

            // loop over sets of RTFormulas
            foreach (var singleFormulas in allFormulas)
            {
                if (singleFormulas == null)
                    continue;
                // get the name of the recorder from the mainframe
                string formulaRecorderName = RTFormulasManager.Instance.GetMainframe(singleFormulas)?.FormulaRecorderName;

                // loop over all RTFormula
                foreach (var formula in singleFormulas.GetRTFormulas())
                {
                    // Only formulas that are enabled, have storage enabled and produce a scalar
                    // result become variables; null formulas are skipped.
                    if (formula == null || formula.IsEnabled() == false
                        || formula.StorageEnabled == false || formula.ResultType != Perception.ILO.Engine.CtrlRTFormulaDBResultType.rtFormulaResult_ScalarResult)
                        continue;

                    // A formula without a mainframe gets a null recorder name, which string.Format
                    // renders as empty, giving a path such as "Active.RTFormulas..Speed".
                    string variableNamePath = GetFullFormulaPath(formula.Name, formulaRecorderName);
                    variables.Add(new Variable(variableNamePath, "None", false, false, false));
                }
            }

            // Configure builds the outputs from this list and ConnectInputs subscribes each
            // variable. Only after that are the timeout handler attached and the block and manager
            // started, so the block is configured and connected before data or a timeout reaches
            // it. A variable the manager cannot subscribe makes ConnectInputs throw, and the
            // command does not complete.
            var configurationSB = SynchronizationBlock.Dynamic(variables);
            m_SynchronizationBlock.Configure(configurationSB);

            m_SynchronizationBlock.ConnectInputs();
            m_SynchronizationBlock.CalculateTimeOut += m_SynchronizationBlock_CalculateTimeOut;
            m_SynchronizationBlock.Start();

            m_SubscriptionManager.Start();

            return RPC_CallbackResult.SUCCEEDED;
        }

        /// <summary>
        /// Called when no synchronization happened within the block's timeout. It asks the manager
        /// for all data sections, narrowed to the sender's name when it has one, then synchronizes
        /// with a null section. That Synchronize call also rearms the block's timer, so the cycle
        /// repeats while no data arrives.
        /// </summary>
        private void m_SynchronizationBlock_CalculateTimeOut(ISynchronizationBlock sender)
        {
            string blockname = sender?.Name;
            if (String.IsNullOrEmpty(blockname))
            {
                m_SubscriptionManager?.GetAllDataSection();
            }
            else
            {
                m_SubscriptionManager?.GetAllDataSection(blockname);
            }
            m_SynchronizationBlock.Synchronize(null, false);
        }

        /// <summary>
        /// Null or empty formula names give an empty path. Example: recorder "Rec1" and formula
        /// "Speed" give "Active.RTFormulas.Rec1.Speed".
        /// </summary>
        internal static string GetFullFormulaPath(string formulaName, string formulaRecorderName)
        {
            if (String.IsNullOrEmpty(formulaName))
                return string.Empty;

            return String.Format("{0}.{1}.{2}",
                                    "Active.RTFormulas",
                                    formulaRecorderName,
                                    formulaName);
        }


        private void m_SubscriptionManager_DataAvailable(object sender, Section section, string groupName)
        {
            if (m_SynchronizationBlock == null)
                return;
            // Only sections for the group named like the block are synchronized; data for any
            // other group is ignored.
            if (String.Compare(m_SynchronizationBlock.Name, groupName) == 0)
            {
                m_SynchronizationBlock.Synchronize(section, false);
            }
        }

        /// <summary>
        /// Releases the block after detaching its timeout handler, then the subscription manager,
        /// then the variable store. It nulls each field, so later Get calls see the stopped state.
        /// With nothing started it does nothing and still reports success.
        /// </summary>
        private RPC_CallbackResult StopSyncRTFDB()
        {
            if (m_SynchronizationBlock != null)
            {
                m_SynchronizationBlock.CalculateTimeOut -= m_SynchronizationBlock_CalculateTimeOut;
                m_SynchronizationBlock.Dispose();
                m_SynchronizationBlock = null;
            }
            if (m_SubscriptionManager != null)
            {
                m_SubscriptionManager.Dispose();
                m_SubscriptionManager = null;
            }
            m_SubscriptionFactory = null;

            if (m_Variables != null)
            {
                m_Variables.Dispose();
                m_Variables = null;
            }

            return RPC_CallbackResult.SUCCEEDED;
        }

        private IRPC_CallbackManager m_RPC_CallbackManager;

        private UserFormulasSynchronizationBlock m_SynchronizationBlock;
        private SubscriptionFactory m_SubscriptionFactory;
        private SubscriptionManager m_SubscriptionManager;
        private VariableStore m_Variables;
    }
}
