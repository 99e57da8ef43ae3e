/*
 * Keeps one real-time formula channel in step with its formula text and with the deployment
 * results reported for its nodes, and turns both into one list of errors. Construction and
 * SetExpression parse the expression with an RTParseStack and keep the top parse item, but only
 * when parsing gave no Error-level status. Deployment results arrive per node through
 * SetNodeDeploymentStatus and are stored in a dictionary that also serves as the lock for every
 * read and write. SetErrorInfo rebuilds ErrorInfos from parse errors, per-node deployment errors
 * and function-parameter errors, and raises RTFormulaChannelErrorStatusChanged only when the
 * result differs from before. Source changes on the top parse item are passed on through
 * SourceChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.Interfaces.RTFormulas;
using Perception.RTFormulaDatabase.Parser;
using CLR = Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using Perception.Core.Conversion;

namespace Perception.RTFormulaDatabase
{
    [ComVisible(true)]
    public class RTFormulaChannel : IDisposable
    {
        #region Event
        /// <summary>
        /// Handler type for RTFormulaChannelErrorStatusChanged, which SetErrorInfo raises only when
        /// the rebuilt error list differs from the previous one.
        /// </summary>
        public delegate void RTFormulaChannelErrorStatusChangedEvent();
        public delegate void RTFormulaChannelIsCyclicEvent();
        #endregion

        #region Variable

        private Dictionary<string, bool> m_DependsOnMeLookupTable = new Dictionary<string, bool>();


        private RTFormula m_Formula;

        private RTParseStack m_ParseStack;
        private object m_lock = new Object();

        private CLR.RTParseStackItem m_TopOfStack;        
        private int m_NodeId = -1;
        /// <summary>
        /// Latest deployment result per node id, filled by SetNodeDeploymentStatus and emptied by
        /// DeployToMainframe and by SetExpression with clearStatus set. Every access locks this
        /// dictionary itself, and the aggregate properties below are computed from it.
        /// </summary>
        private Dictionary<Int32, NodeStatus> m_dicNodesDeploymentStatus = new Dictionary<Int32, NodeStatus>();

        /// <summary>
        /// Raised when the subscribed top parse item reports a source change, through
        /// ParseStackItemSourceChanged and FireSourceChanged.
        /// </summary>
        internal event SourceChangedDelegate SourceChanged;
        internal event RTFormulaChannelErrorStatusChangedEvent RTFormulaChannelErrorStatusChanged;

        #endregion

        #region Contructor

        /// <summary>
        /// The three error lists and the parse stack are created before SetExpression runs, because
        /// SetExpression clears the lists and parses on the stack at once. The starting expression
        /// comes from the owning formula, and nodeId is the fallback NodeId until parsing yields a
        /// top item.
        /// </summary>
        public RTFormulaChannel(IRTFormulaDBWrapper mf, IRTFSourcesManaged sources, RTFormula owner, int nodeId)
        {
            MainFrame = mf;
            Sources = sources;
            m_Formula = owner;
            m_NodeId = nodeId;
            ErrorInfos = new ErrorInfos();
            ParseErrorInfos = new ErrorInfos();
            FunctionParameterErrorInfos = new ErrorInfos();

            m_ParseStack = new Perception.RTFormulaDatabase.Parser.RTParseStack(mf, sources, this);

            // Passing true starts the channel with no stored node deployment results.
            SetExpression(owner.Expression, true);
        }

        /// <summary>
        /// Reparses the expression and replaces the top parse item. With clearStatus false, earlier
        /// per-node deployment results are kept and reappear in errors the next time SetErrorInfo
        /// runs.
        /// </summary>
        internal void SetExpression(string expression, bool clearStatus)
        {
            if (clearStatus)
            {
                lock (m_dicNodesDeploymentStatus)
                {
                    m_dicNodesDeploymentStatus.Clear();
                }
            }
            // Function-parameter errors are cleared here as well, so errors from the old
            // expression cannot remain after the reparse.
            ErrorInfos.ClearErrors();
            ParseErrorInfos.ClearErrors();
            FunctionParameterErrorInfos.ClearErrors();

            m_ParseStack.SetFormula(expression);

            // The parse result replaces ParseErrorInfos and is then passed into ErrorInfos, so a
            // failed parse shows up as this channel's error.
            ParseErrorInfos = m_ParseStack.DoParse();

            //if parse error, add parse error to fd info for this channel
            ErrorInfos.SetErrors(ParseErrorInfos);

            // The id is read before m_TopOfStack is cleared, because NodeId returns the top item's
            // id while one exists. On a reparse it is the previous top item's id, and on
            // construction it is the nodeId given to the constructor.
            int id = NodeId;
            //unsubscribe from events
            if (m_TopOfStack != null)
            {
                // The old item is unsubscribed before it is disposed, so it cannot call back into
                // this channel afterwards.
                m_TopOfStack.SourceChanged -= ParseStackItemSourceChanged;
                m_TopOfStack.ErrorInfos.ErrorInfosChanged -= ParseItemErrorStatusChanged;
                m_TopOfStack.Dispose();
            }

            m_TopOfStack = null;

            // A top item is kept only when there is no Error-level status, so after a failed parse
            // m_TopOfStack stays null. Methods that need it then return false, zero or do nothing.
            if (!ErrorInfos.ContainsErrorStatus(ErrorStatus.Error))
            {
                m_TopOfStack = m_ParseStack.TopOfStack; //the top item on the stack is always the outputrecorder item
            }            

            if (m_TopOfStack != null)
            {
                m_TopOfStack.SourceChanged += ParseStackItemSourceChanged;
                m_TopOfStack.ErrorInfos.ErrorInfosChanged += ParseItemErrorStatusChanged;
                // try to use to old OutputChannel ID, to keep the OCID consistent when modifying te same formula
                if (id >= 0)
                {
                    // Only a non-negative id is reassigned, so the constructor default of -1
                    // leaves the freshly parsed item's own id.
                    m_TopOfStack.AssignID(id);
                }                
            }                      
        }

        public ErrorInfos ErrorInfos { get; private set; }
        
        private ErrorInfos ParseErrorInfos { get; set; }

        private ErrorInfos FunctionParameterErrorInfos { get; set; }

        /// <summary>
        /// Runs when the top item's own error list changes; that list then becomes the parse-error
        /// part of the combined errors.
        /// </summary>
        private void ParseItemErrorStatusChanged()
        {
            if (m_TopOfStack != null)
            {
                ParseErrorInfos = m_TopOfStack.ErrorInfos;
                SetErrorInfo();
            }
        }

        private void ParseStackItemSourceChanged()
        {
            FireSourceChanged();
        }

        /// <summary>
        /// Stores one node's deployment result and tells the caller whether any aggregate shown for
        /// this channel changed. These are the status of the channel's own NodeId, the summed
        /// latency penalty, the resource-usage text and the summed sync storage load. The property
        /// getters lock the same dictionary again, which works because a C# lock can be re-entered
        /// by the thread that holds it.
        /// </summary>
        internal bool SetNodeDeploymentStatus(int nodeId, CtrlRTFormulaDBResult status, double latencyPenalty, int deploymentLocation, double cpuLoad, double syncStorageLoad, CtrlRTFormulaDBResultType resultType)
        {
            bool sthChanged = false;
            lock (m_dicNodesDeploymentStatus)
            {
                //save old values
                CtrlRTFormulaDBResult oldStatus = DeploymentStatus;                
                double oldLatencyPenalty = LatencyPenalty;
                string oldResourceUsage = TotalResourceUsage;
                double oldSyncStorageLoad = SyncStorageLoad;

                //store new values                
                NodeStatus ns = new NodeStatus() { Status = status, LatencyPenalty = latencyPenalty, DeploymentLocation = deploymentLocation, CPULoad = cpuLoad, SyncStorageLoad = syncStorageLoad, ResultType = resultType};                
                // A repeated report for the same node overwrites the earlier one, so each node has
                // at most one stored result.
                if (m_dicNodesDeploymentStatus.ContainsKey(nodeId))
                {
                    m_dicNodesDeploymentStatus[nodeId] = ns;
                }
                else
                {
                    m_dicNodesDeploymentStatus.Add(nodeId, ns);
                }                

                //get new values
                CtrlRTFormulaDBResult newStatus = DeploymentStatus;                
                double newLatencyPenalty = LatencyPenalty;
                string newResourceUsage = TotalResourceUsage;
                double newSyncStorageLoad = SyncStorageLoad;

                //do compare
                sthChanged |= oldStatus != newStatus;
                // Results for other node ids can still count as a change through the summed
                // latency, load and resource text, even when DeploymentStatus stays the same.
                sthChanged |= oldLatencyPenalty != newLatencyPenalty;
                sthChanged |= oldResourceUsage != newResourceUsage;
                sthChanged |= oldSyncStorageLoad != newSyncStorageLoad;

            }

            // Errors are rebuilt after the lock is released, so the change event is raised outside
            // the dictionary lock.
            SetErrorInfo();

            return sthChanged;
        }

        /// <summary>
        /// The reason and status arguments are not used; finishing a deployment only triggers a new
        /// function-parameter check.
        /// </summary>
        internal void DeploymentFinished(CtrlRTFormulaDBDeploymentReason reason, CtrlRTFormulaDBResult status)
        {            
            FunctionParametersChanged();
        }

        /// <summary>
        /// Asks the top item for function-parameter deployment errors and merges them into
        /// ErrorInfos. Without a parsed top item nothing happens and the earlier function-parameter
        /// errors stay.
        /// </summary>
        internal void FunctionParametersChanged()
        {
            if (m_TopOfStack != null)
            {
                FunctionParameterErrorInfos = m_TopOfStack.CheckFunctionParameterDeployment();
                SetErrorInfo();
            }
        }

        /// <summary>
        /// Returns false when the expression did not parse cleanly; otherwise the top item decides.
        /// </summary>
        internal virtual bool CanDeployToMainframe()
        {
            if (m_TopOfStack == null)
            {
                return false;
            }

            return m_TopOfStack.CanDeployToMainframe();
        }

        /// <summary>
        /// Returns 0 without contacting the mainframe when there is no parsed top item. Otherwise
        /// stored node results are dropped first, because new ones are expected from this
        /// deployment.
        /// </summary>
        internal virtual CtrlRTFormulaDBResult DeployToMainframe()
        {            
            CtrlRTFormulaDBResult mfres = 0;
            if (m_TopOfStack == null)
            {
                return mfres;
            }

            lock (m_dicNodesDeploymentStatus)
            {
                m_dicNodesDeploymentStatus.Clear();
            }

            // Nodes are added only when UpdateNodes for this formula's id returns 0; any other
            // value is passed back unchanged and AddNodesToMainframe is not called.
            mfres = MainFrame.UpdateNodes(m_TopOfStack.FormulaID);
            if (mfres == 0)
            {
                mfres = m_TopOfStack.AddNodesToMainframe(true);
            }

            return mfres;
        }

        /// <summary>
        /// Rebuilds ErrorInfos in a fixed order: parse errors first, then one error per failed
        /// node, then function-parameter errors. It is then compared with the collection fetched
        /// before clearing, and the change event fires only when they differ. This avoids raising
        /// events when a reparse or status report gives the same errors.
        /// </summary>
        private void SetErrorInfo()
        {
            ReadOnlyCollection<ErrorInfo> previous = ErrorInfos.GetErrors();            
            
            ErrorInfos.ClearErrors();
            ErrorInfos.SetErrors(ParseErrorInfos);
            ErrorInfos deploymentList = new ErrorInfos();
            lock (m_dicNodesDeploymentStatus)
            {
                // The lock covers only the walk over node results, and the error texts are built
                // into a separate list.
                foreach (KeyValuePair<Int32, NodeStatus> item in m_dicNodesDeploymentStatus)
                {
                    AddDeploymentStatus(deploymentList, item);
                }
            }
            deploymentList.SetErrors(FunctionParameterErrorInfos);
            ErrorInfos.SetErrors(deploymentList);


            if ( ! ErrorInfos.IsEqual(previous))
            {
                if (RTFormulaChannelErrorStatusChanged != null)
                {
                    RTFormulaChannelErrorStatusChanged();
                }
            }
        }


        /// <summary>
        /// Adds one deployment error for a stored node result, or nothing for OK and for
        /// non-positive status values. Status values 44 through 53 name a node and an argument
        /// number; all others name only the node.
        /// </summary>
        private void AddDeploymentStatus(ErrorInfos errorInfos, KeyValuePair<int, NodeStatus> item)
        {
            // only add anything if status is an error
            if (item.Value.Status == CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK)
            {
                return;
            }
            if ((int) item.Value.Status <= 0)
            {
                return;
            }
     
            string formatString = string.Empty;
            string nodename;
            string operand;
            if (IsInvalidOperand(item.Value.Status))
            {
                formatString = Resources.IDS_RTFDBResult_InvalidOperandX;

                // Only invalid-operand statuses reach here, and they come from
                // SetNodeDeploymentStatus; a null m_TopOfStack at this point would throw.
                CLR.RTParseStackItem operandNode = m_TopOfStack.ParseItemFromNode(item.Key);

                // The status value picks the argument. For example, status 46 gives argoffset 2,
                // so the third argument is looked up and the message shows operand "3".
                int argoffset = (int) item.Value.Status - 44;

                if (operandNode != null)
                {
                    operandNode = operandNode.GetArgument(argoffset);                    
                }
                
                if (operandNode != null)
                {
                    nodename = operandNode.NodeName;
                }
                else
                {
                    // When the node or its argument cannot be found, the numeric node id is shown
                    // instead of a name.
                    nodename = item.Key.ToString();
                }

                operand = (argoffset + 1).ToString();
            }
            else
            {
                nodename = NameFromNode(item.Key);
                operand = string.Empty;

                formatString = GetFormatStringForStatus(item);
            }


            // The chosen text gets the node name as {0} and the operand number as {1}; for
            // statuses outside 44 to 53 the operand is empty.
            string message = string.Format(formatString, nodename, operand);


            errorInfos.SetError(ErrorStatus.Error, ErrorType.DeploymentError, message);
        }

        /// <summary>
        /// Maps each known deployment status to its resource message, and any unlisted status to
        /// the general deployment error text.
        /// </summary>
        private static string GetFormatStringForStatus(KeyValuePair<int, NodeStatus> item)
        {
            string errorMsg;
            switch (item.Value.Status)
            {
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NoSuchEntry:
                    errorMsg = Resources.IDS_RTFDBResult_NoSuchEntry;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_DuplicateChID:
                    errorMsg = Resources.IDS_RTFDBResult_DuplicateChID;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_Nok:
                    errorMsg = Resources.IDS_RTFDBResult_Nok;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_CyclicDependency:
                    errorMsg = Resources.IDS_RTFDBResult_CyclicDependency;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NotAllowedWhileAcquiringData:
                    errorMsg = Resources.IDS_RTFDBResult_NotAllowedWhileAcquiringData;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_DeploymentFailed:
                    errorMsg = Resources.IDS_RTFDBResult_DeploymentFailed;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NotSupported:
                    errorMsg = Resources.IDS_RTFDBResult_NotSupported;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OutOfResources:
                    errorMsg = Resources.IDS_RTFDBResult_OutOfResources;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_ExternalClockMode:
                    errorMsg = Resources.IDS_RTFDBResult_ExternalClockMode;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_DuplicateNodeID:
                    errorMsg = Resources.IDS_RTFDBResult_DuplicateNodeID;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID1Undefined:
                    errorMsg = Resources.IDS_RTFDBResult_NodeID1Undefined;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID2Undefined:
                    errorMsg = Resources.IDS_RTFDBResult_NodeID2Undefined;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID3Undefined:
                    errorMsg = Resources.IDS_RTFDBResult_NodeID3Undefined;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID4Undefined:
                    errorMsg = Resources.IDS_RTFDBResult_NodeID4Undefined;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID5Undefined:
                    errorMsg = Resources.IDS_RTFDBResult_NodeID5Undefined;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID6Undefined:
                    errorMsg = Resources.IDS_RTFDBResult_NodeID6Undefined;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID7Undefined:
                    errorMsg = Resources.IDS_RTFDBResult_NodeID7Undefined;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID8Undefined:
                    errorMsg = Resources.IDS_RTFDBResult_NodeID8Undefined;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID9Undefined:
                    errorMsg = Resources.IDS_RTFDBResult_NodeID9Undefined;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID10Undefined:
                    errorMsg = Resources.IDS_RTFDBResult_NodeID10Undefined;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NotLicensed:
                    errorMsg = Resources.IDS_RTFDBResult_NotLicensed;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_InvalidInputChannel:
                    errorMsg = Resources.IDS_RTFDBResult_InvalidInputChannel;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_InvalidSubscriptionID:
                    errorMsg = Resources.IDS_RTFDBResult_InvalidSubscriptionID;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_InconsistentAdministration:
                    errorMsg = Resources.IDS_RTFDBResult_InconsistentAdministration;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_FieldBusPolicy:
                    errorMsg = Resources.IDS_RTFDBResult_FieldBusPolicy;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_FieldBusIndices:
                    errorMsg = Resources.IDS_RTFDBResult_FieldBusIndices;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_InvalidRecorder:
                    errorMsg = Resources.IDS_RTFDBResult_InvalidRecorder;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_InvalidOperation:
                    errorMsg = Resources.IDS_RTFDBResult_InvalidOperation;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_UnknownNodeID:
                    errorMsg = Resources.IDS_RTFDBResult_UnknownNodeID;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_LatencyExceeded:
                    // Only this message is preformatted, with the platform line break inserted as
                    // its {0}, before AddDeploymentStatus formats it again.
                    errorMsg = string.Format(Resources.IDS_RTFDBResult_LatencyExceeded, System.Environment.NewLine);
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NoRTFDBRecorders:
                    errorMsg = Resources.IDS_RTFDBResult_NoRtFdbRecorders;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_AcqCPUOutOfResources:
                    errorMsg = Resources.IDS_RTFDBResult_AcqModCPU_OutOfResources;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_MaxNrOfIntCalculationsExceeded:
                    errorMsg = Resources.IDS_RTFDBResult_MaxNrOfIntCalculationsExceeded;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_XbSyncError:
                    errorMsg = Resources.IDS_RTFDBResult_CrossBoardCycleError;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OutOfEventCycleReceivers:
                    errorMsg = Resources.IDS_RTFDBResult_OutOfCycleEventReceiver;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OutOfCycleTimers:
                    errorMsg = Resources.IDS_RTFDBResult_OutOfCycleTimers;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OutOfCycleDetectors:
                    errorMsg = Resources.IDS_RTFDBResult_OutOfCycleDetectors;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OutOfResultBuffers:
                    errorMsg = Resources.IDS_RTFDBResult_OutOfResultBuffers;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OutOfSyncTransportMemory:
                    errorMsg = Resources.IDS_RTFDBResult_OutOfSyncTransportMemory;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OutOfAsyncStorageBuffers:
                    errorMsg = Resources.IDS_RTFDBResult_OutOfAsyncStorageBuffers;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NoAsyncSubscriptionGroup:
                    errorMsg = Resources.IDS_RTFDBResult_NoAsyncSubscriptionGroup;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_TooFewArguments:
                    errorMsg = Resources.IDS_RTFDBResult_TooFewArguments;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_TooManyArguments:
                    errorMsg = Resources.IDS_RTFDBResult_TooManyArguments;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OutOfEventCycleDetectors:
                    errorMsg = Resources.IDS_RTFDBResult_OutOfEventCycleDetectors;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_SampleFrequencyTooLow:
                    errorMsg = Resources.IDS_RTFDBResult_SampleFrequencyTooLow;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_StorageModeABA_Notsupported:
                    errorMsg = Resources.IDS_RTFDBResult_StorageModeABA_Notsupported;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_XbSyncMathNotAllowed:
                    errorMsg = Resources.IDS_RTFDBResult_CrossBoardSyncMathNotAllowed;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_TooManyAsyncCyclesPerRecorder:
                    errorMsg = Resources.IDS_RTFDBResult_TooManyCycleSourcesPerRecorder;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_IncorrectNrOfNodes:
                    errorMsg = Resources.IDS_RTFDBResult_IncorrectNrOfNodes;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OutOfHWFilters:
                    errorMsg = Resources.IDS_RTFDBResult_OutOfHWFilters;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_HWFilterAlreadyUsed:
                    errorMsg = Resources.IDS_RTFDBResult_HWFilterAlreadyUsed;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_CalculationLatencyExceeded:
                    errorMsg = Resources.IDS_RTFDBResult_CalculationLatencyExceeded;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_ItfModCPU_OutOfResources:
                    errorMsg = Resources.IDS_RTFDBResult_ItfModCPU_OutOfResources;
                    break;
                case CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_SampleFrequencyTooHigh:
                    errorMsg = Resources.IDS_RTFDBResult_SampleFrequencyTooHigh;
                    break;
                default:
                    errorMsg = Resources.IDS_ERR_DEPLOYMENT;
                    break;
            }
            return errorMsg;
        }

        /// <summary>
        /// True for status values 44 through 53 inclusive, and false for anything below or above.
        /// </summary>
        private bool IsInvalidOperand(CtrlRTFormulaDBResult status)
        {
            if ((int) status < 44)
            {
                return false;
            }
            
            if ((int) status > 53)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the parse item's name for the node id if the top item knows it, otherwise the id as
        /// decimal text.
        /// </summary>
        private string NameFromNode(Int32 key)
        {

            string nodename = key.ToString();

            CLR.RTParseStackItem item = m_TopOfStack.ParseItemFromNode(key);

            if (item != null)
            {
                nodename = item.NodeName;
            }                
            return nodename;
        }

        private string NameFromChannelID(Int32 key)
        {
            string nodename = key.ToString();

            return nodename;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The formula text last handed to the parse stack, or null when there is no parse stack.
        /// </summary>
        internal string ParsedExpression
        {
            get { return (m_ParseStack == null)?null:m_ParseStack.Formula; }
        }

        /// <summary>
        /// Sum of the latency penalties of all stored nodes, 0 when none are stored. For example,
        /// nodes with 1.5 and 2.0 give 3.5.
        /// </summary>
        internal double LatencyPenalty
        {
            get
            {
                Double latp = 0;
                lock (m_dicNodesDeploymentStatus)
                {
                    foreach (KeyValuePair<Int32, NodeStatus> item in m_dicNodesDeploymentStatus)
                    {
                        latp += item.Value.LatencyPenalty;
                    }
                }

                return latp;
            }
        }

        /// <summary>
        /// Sum of the sync storage loads of all stored nodes, 0 when none are stored.
        /// </summary>
        internal double SyncStorageLoad
        {
            get
            {
                Double syncsl = 0;
                lock (m_dicNodesDeploymentStatus)
                {
                    foreach (KeyValuePair<Int32, NodeStatus> item in m_dicNodesDeploymentStatus)
                    {
                        syncsl += item.Value.SyncStorageLoad;
                    }
                }

                return syncsl;
            }
        }

        /// <summary>
        /// Result type reported for the channel's own NodeId only; RTFDBRESTYPE_NONE when that node
        /// has no stored result.
        /// </summary>
        internal CtrlRTFormulaDBResultType ResultType
        {
            get 
            {
                lock (m_dicNodesDeploymentStatus)
                {
                    if (m_dicNodesDeploymentStatus.ContainsKey(NodeId))
                    {
                        return m_dicNodesDeploymentStatus[NodeId].ResultType;
                    }
                }
                return CtrlRTFormulaDBResultType.RTFDBRESTYPE_NONE;
            }
        }
        

        /// <summary>
        /// Status of the channel's own NodeId only, so failures stored for other nodes do not show
        /// here. Returns RTFDBRES_DEPLOY_OK when no result is stored for it, as after a clear.
        /// </summary>
        internal CtrlRTFormulaDBResult DeploymentStatus
        {
            get
            {
                lock (m_dicNodesDeploymentStatus)
                {
                    if (m_dicNodesDeploymentStatus.ContainsKey(NodeId))
                    {
                        return m_dicNodesDeploymentStatus[NodeId].Status;
                    }                    
                }
                return CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK;
            }
        }

        /// <summary>
        /// Joins, in dictionary order, one "load/location" entry for each node whose CPU load is
        /// non-zero, separated by " - ". Nodes with zero load are left out, and the result is empty
        /// when every load is zero.
        /// </summary>
        internal string TotalResourceUsage
        {
            get
            {
                string resusage = string.Empty;
                lock (m_dicNodesDeploymentStatus)
                {
                    foreach (KeyValuePair<Int32, NodeStatus> item in m_dicNodesDeploymentStatus)
                    {
                        if (item.Value.CPULoad != 0)
                        {
                            if (!String.IsNullOrEmpty(resusage))
                            {
                                resusage += " - ";
                            }
                            resusage += string.Format("{0}/{1}", FormatCPULoad(item.Value.CPULoad), FormatLocation(item.Value.DeploymentLocation));
                        }
                    }
                }
                return resusage;
            }
        }

        private string FormatCPULoad(double cpuLoad)
        {
            return FloatingPoint.ConvertDoubleToStringDecAccTrimmed(cpuLoad, 2, "%")+"%";
        }

        private string FormatMemLoad(double memLoad)
        {
            return "Mem:"+FloatingPoint.ConvertDoubleToStringDecAccTrimmed(memLoad, 2, "%")+"%";
        }

        /// <summary>
        /// Negative locations mean the mainframe. Otherwise bits 8 to 15 give a recorder letter
        /// counted from A; for example, location 0x0203 gives recorder id 2 and "Recorder C".
        /// </summary>
        private string FormatLocation(int location)
        {
            if (location < 0)
            {
                return "Mainframe";
            }
            int recorderid = (location & 0xFF00)>>8;
            if (recorderid >= 0)
            {
                return string.Format("Recorder {0}", (char)('A' + recorderid));
            }
                
            return "Unknown location";

        }
                
        /// <summary>
        /// The top parse item's id once parsing succeeded; otherwise the id passed to the
        /// constructor, initially -1 until assigned.
        /// </summary>
        public int NodeId
        {
            get
            {                
                if (m_TopOfStack != null)
                {
                    return m_TopOfStack.NodeId;
                }
                return m_NodeId;
            }            
        }
                
        /// <summary>
        /// False whenever no parsed top item exists; otherwise the top item answers.
        /// </summary>
        public bool ContainsNode(int nodeId)
        {
            if (m_TopOfStack == null)
            {
                return false;
            }
            
            return m_TopOfStack.ContainsNode(nodeId);                        
        }

        /// <summary>
        /// Recorder index of the top parse item, or 0 when parsing failed.
        /// </summary>
        public int RecorderIndex
        {
            get
            {
                if (m_TopOfStack != null)
                {
                    return m_TopOfStack.RecorderIndex;
                }
                return 0;
            }
        }

        /// <summary>
        /// These properties read straight through to the owning formula, so they reflect its
        /// current values rather than what was last parsed.
        /// </summary>
        internal int FormulaID
        {
            get { return m_Formula.FormulaID; }
        }

        internal int LineNumber
        {
            get { return m_Formula.LineNumber; }
        }

        internal string Name
        {
            get { return m_Formula.Name; }
        }

        internal string Expression
        {
            get { return m_Formula.Expression; }
        }

        internal string Units
        {
            get { return m_Formula.Units; }
        }

        internal bool PublishToFieldBus
        {
            get { return m_Formula.PublishToFieldBus; }
        }

        internal bool StorageEnabled
        {
            get { return m_Formula.StorageEnabled; }
        }

        internal Color PrimaryColor
        {
            get { return m_Formula.PrimaryColor; }
        }

        private IRTFormulaDBWrapper MainFrame { get; set; }

        private IRTFSourcesManaged Sources { get; set; }

        #endregion

        #region IDisposable Members
        private bool disposedValue = false;

        /// <summary>
        /// Unsubscribes from and disposes the top parse item only on the first call with disposing
        /// true. The flag is set on every call, so later calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (m_TopOfStack != null)
                    {
                        m_TopOfStack.SourceChanged -= ParseStackItemSourceChanged;
                        m_TopOfStack.ErrorInfos.ErrorInfosChanged -= ParseItemErrorStatusChanged;
                        m_TopOfStack.Dispose();
                    }
                }
            }
            this.disposedValue = true;
        }

        /// <summary>
        /// Implemented explicitly, so callers must go through IDisposable to dispose the channel.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.   
            Dispose(true);
        }
        #endregion

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void FireSourceChanged()
        {
            if (SourceChanged != null)
            {
                SourceChanged();
            }
        }
    }

  

    
    
}
