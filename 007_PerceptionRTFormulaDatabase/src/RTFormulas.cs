/*
 * Keeps the line-numbered sheet of real-time formulas that mirrors the text held by a mainframe
 * formula database, and sends edits back to that mainframe as batched node deployments. Callers
 * bracket edits with StartFormulaUpdate and EndFormulaUpdate. When the outermost bracket closes,
 * UpdateAndDeployNodesInMainframe applies the queued formula changes, runs the checks requested
 * during the bracket (bus-index renumbering, field-bus allowance, function-parameter deployment)
 * and deploys nodes. SupressEvents nests in the same way: it merges line-change notifications into
 * one range and holds back node statuses and full resyncs until the outermost release. Mainframe
 * callbacks arrive through the _ICtrlRTFormulaDBEvents members and either resync the sheet, update
 * the matching formulas or are stored until suppression or an update ends; deployment results are
 * also reported as a critical problem.
 */
using Perception.Common;
using Perception.ILO.Engine;
using Perception.Interfaces;
using Perception.Interfaces.RTFormulas;
using Perception.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;

namespace Perception.RTFormulaDatabase
{
	/// <summary>
	/// Serialized through ISerializable: only non-empty formulas and their line numbers are
	/// written, and the private deserialization constructor rebuilds the sheet from them.
	/// </summary>
	[Serializable]
	public class RTFormulas : ISerializable, IEnumerable, IDisposable, ILO.Interops.Engine._ICtrlRTFormulaDBEvents, IProblemProvider, IProblemProviderOwner, IFormulas
	{
		/// <summary>
		/// The sheet never holds fewer lines than this. ValidateEndOfList appends blank formulas
		/// after each clear, delete and insert, so a sheet with 12 used lines still reports Count
		/// 20.
		/// </summary>
		private const int MIN_FORMULA_COUNT = 20;
		#region members
		/// <summary>
		/// Line formulas in line order, where index i holds line i + 1. Guarded by m_FormulasLock,
		/// and null only until the first Clear.
		/// </summary>
		internal List<RTFormula> m_Formulas;
		/// <summary>
		/// Built-in constants created by InitializeSystemFormulas. They are kept apart from the
		/// numbered lines, so they have no line and are not counted by Count.
		/// </summary>
		internal List<RTFormula> m_SystemFormulas = new List<RTFormula>();
		/// <summary>
		/// Serializes Initialize so that only one thread runs InitializeRTFDB for a given
		/// acquisition state.
		/// </summary>
		private object m_Lock=new object();
		/// <summary>
		/// Guards m_Formulas. It is taken by every snapshot in GetRTFormulas and by every
		/// structural change to the list.
		/// </summary>
		private object m_FormulasLock = new object();
		/// <summary>
		/// Next value handed out by GenerateFormulaID; it rises by one per call.
		/// </summary>
		private int m_NextFormulaID=10001;
		private object m_NrOfFormulaUpdatesBusyLock = new object();
		/// <summary>
		/// FormulaChanges queued by EndFormulaUpdate, guarded by m_DeployLock and drained by the
		/// update loop. A given FormulaChanges object appears at most once.
		/// </summary>
		private List<RTFormula.FormulaChanges> m_lstFormulasToUpdate = new List<RTFormula.FormulaChanges>();
		private object m_DeployLock = new object();
        private ProblemContainer m_ProblemContainer;
        private IRTFormulaDBWrapper m_Mainframe;
		private IRTFSourcesManaged m_Sources;
        private IProblemProviderOwner m_ProblemProviderParent;
        /// <summary>
        /// Nesting depth of the StartFormulaUpdate/EndFormulaUpdate brackets. While it is above
        /// zero, renumbering and the allowance checks are only flagged for later.
        /// </summary>
        private int m_NrOfFormulaUpdatesBusy;
		/// <summary>
		/// Set when a deployment is owed and cleared by DeployNodes. It also makes
		/// RTFDBDeploymentFinished store its result instead of reporting it.
		/// </summary>
		private bool m_bDeployNodes;
		/// <summary>
		/// Marks the update loop as running. A second entry into the loop only sets
		/// m_bUpdateAndDeployAgain, so the running loop makes one more pass.
		/// </summary>
		private bool m_bUpdating;
		private bool m_bUpdateAndDeployAgain;
		/// <summary>
		/// Field-bus configuration mode last accepted by CheckMaxAllowedEtherCATOutputs. Until a
		/// mode is accepted it is null, and PublishToFieldBusAllowedInternal keeps the cached
		/// answer.
		/// </summary>
		private CtrlFieldBusConfigurationMode? m_EtherCATConfigMode;
		private bool m_PublishToFieldBusAllowed = true;
		/// <summary>
		/// Checks requested while an update bracket was open. The update loop runs each one once
		/// and clears its flag.
		/// </summary>
		private bool m_bCheckPublishToFieldBusAllowedDuringUpdate;
		private bool m_bCheckFunctionParameterDeploymentDuringUpdate;
		private bool m_bRenumberBusIndexesDuringUpdate;
		/// <summary>
		/// Disposal flags. Once either is set, deployment, renumbering and the allowance check
		/// return at once.
		/// </summary>
		private bool m_bDisposing;
		private bool m_bDisposed;

		/// <summary>
		/// Progress of Initialize. Busy means the sheet was read while acquisition was running,
		/// without clearing nodes. Idle means full initialization is done.
		/// </summary>
		private enum InitState
		{
			Unitialized,
			Busy,
			Idle
		}
		private InitState InitializationState { get; set; } = InitState.Unitialized;
		/// <summary>
		/// A closed range of line numbers, used so that several held change events merge into one
		/// covering range.
		/// </summary>
		private class LineChangedInfo
		{
			public LineChangedInfo(int start, int end)
			{
				StartLine = start;
				// EndLine is never below StartLine, so (5, 3) becomes the range 5..5.
				EndLine = Math.Max(start, end);
			}
			public int StartLine { get; set; }
			public int EndLine { get; set; }
			/// <summary>
			/// Widens this range to the union of both ranges, e.g. 3..3 plus 7..9 gives 3..9. A
			/// null argument leaves the range unchanged.
			/// </summary>
			internal void Add(LineChangedInfo info)
			{
				if (null != info)
				{
					StartLine = Math.Min(StartLine, info.StartLine);
					EndLine = Math.Max(EndLine, info.EndLine);
				}
			}
		}
		/// <summary>
		/// Guards the suppression counter, the held ranges, the deferred node statuses and the
		/// stored deployment result.
		/// </summary>
		private object m_objSupress = new object();
		private LineChangedInfo m_LineChangedInfo;
		private LineChangedInfo m_LinePropertiesChangedInfo;
		/// <summary>
		/// Nesting depth of SupressEvents; events are held while it is non-zero.
		/// </summary>
		private int m_nSupressCounter;
		/// <summary>
		/// Set when the mainframe cleared all text while events were held. The final release then
		/// resyncs instead of firing the held ranges.
		/// </summary>
		private bool m_bTextLinesCleared;
		/// <summary>
		/// Latest status per node id received while events were held. A later status for the same
		/// node replaces the earlier one.
		/// </summary>
		private Dictionary<int, NodeStatus> m_dicNodesDeferedDeploymentStatus = new Dictionary<int, NodeStatus>();
		/// <summary>
		/// Deployment result stored by RTFDBDeploymentFinished while a deploy or update was
		/// pending. The update loop replays it on a pass that does not deploy, and DeployNodes
		/// discards it.
		/// </summary>
		private CtrlRTFormulaDBDeploymentReason? m_DeploymentReason;
		private CtrlRTFormulaDBResult? m_DeploymentStatus;
		#endregion

		/// <summary>
		/// Without a supplied tracker, one is built over the mainframe. The sheet is not read here:
		/// Initialize must be called, or it runs by itself once a running acquisition turns idle.
		/// Clear at the end creates the list with MIN_FORMULA_COUNT blank lines.
		/// </summary>
		internal RTFormulas(IRTFormulaDBWrapper mf, IRTFSourcesManaged sources, IProblemProviderOwner parentProblemProviderOwner=null, IAcquisitionState acqState = null)
		{
			DeploymentStatus = 0;
			m_Formulas = null;
			m_Mainframe = mf;
			m_Sources = sources;
			m_AcquisitionState = acqState;
			if (null == m_AcquisitionState)
			{
				m_AcquisitionState = new RTFDBAcquisitionStateTracker(mf);
			}
			// The constructor waits for the idle transition only while acquisition is running.
			if (!IsIdle)
			{
				m_AcquisitionState.AcquisitionStateChanged += new AcquisitionStateChangedDelegate(OnAcquisitionStateChanged);
			}
			m_ProblemContainer = new ProblemContainer(this, "RTFormulas");
			m_ProblemProviderParent = parentProblemProviderOwner;
			if(null != m_ProblemProviderParent)
			{
				m_ProblemProviderParent.AddChildProblemProvider(this);
			}
			UpdatePerformanceManager.EndDeferUpdates += UpdatePerformanceManager_EndDeferUpdates;
			Clear();
		}

		/// <summary>
		/// Ignores every transition except the one into idle. It unsubscribes before calling
		/// Initialize, so this path starts Initialize only once.
		/// </summary>
		private void OnAcquisitionStateChanged(AcquisitionState newState)
		{
			if (!IsIdle)
				return;
			m_AcquisitionState.AcquisitionStateChanged -= new AcquisitionStateChangedDelegate(OnAcquisitionStateChanged);
			Initialize();
		}

		#region Initialize

		/// <summary>
		/// Reads the acquisition state once, then uses a double-checked lock so concurrent callers
		/// initialize only once. Idle runs the full init and sets Idle, after which further calls
		/// do nothing. NotIdle runs the read-only init and sets Busy, so a later call made while
		/// idle still runs the full init.
		/// </summary>
		public void Initialize()
		{
			AcquisitionState state = AcquisitionState.Idle;
			if (null != m_AcquisitionState)
			{
				state = m_AcquisitionState.CurrentState;
			}
			if (InitializationState != InitState.Idle)
			{
				lock (m_Lock)
				{
					if (InitializationState != InitState.Idle)
					{
						switch (state)
						{
							case AcquisitionState.Idle:
								InitializeRTFDB(true);
								InitializationState = InitState.Idle;
								break;
							case AcquisitionState.NotIdle:
								InitializeRTFDB(false);
								InitializationState = InitState.Busy;
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// False after a read-only initialization that ran while acquisition was busy.
		/// </summary>
		public bool IsInitialized
		{
			get { return InitializationState == InitState.Idle; }
		}

		#endregion
		#region AcquisitionState

		private IAcquisitionState m_AcquisitionState;
		/// <summary>
		/// A missing tracker counts as idle.
		/// </summary>
		internal bool IsIdle
		{
			get
			{
				var state = AcquisitionState.Idle;
				if (null != m_AcquisitionState)
				{
					state = m_AcquisitionState.CurrentState;
				}
				return state == AcquisitionState.Idle;
			}
		}

		#endregion
		#region Properties

		public IRTFormulaDBWrapper MainFrame
		{
			get { return m_Mainframe; }
		}

		internal IRTFSourcesManaged Sources
		{
			get { return m_Sources; }
		}

		#endregion
		#region Update

		internal int GenerateFormulaID()
		{
			return m_NextFormulaID++;
		}

		/// <summary>
		/// Opens an update bracket. Each call must be paired with EndFormulaUpdate, whose outermost
		/// call applies the queued changes and deploys.
		/// </summary>
		public void StartFormulaUpdate()
		{
			lock(m_NrOfFormulaUpdatesBusyLock)
			{
				m_NrOfFormulaUpdatesBusy++;
			}
		}

		internal bool FormulaUpdateBusy
		{
			get
			{
				lock (m_NrOfFormulaUpdatesBusyLock)
				{
					return m_NrOfFormulaUpdatesBusy > 0;
				}
			}
		}

		public void EndFormulaUpdate()
		{
			EndFormulaUpdate(false, null);
		}

		/// <summary>
		/// Queues formulaSettings and moves an object already in the queue to the end rather than
		/// adding it twice. It then closes one bracket level, ORing bDeployNodes into the pending
		/// flag so that a request from an inner bracket survives. Only the call that brings the
		/// count to zero runs the update loop; at depth 2, the first call just decrements to 1.
		/// </summary>
		internal void EndFormulaUpdate(bool bDeployNodes, RTFormula.FormulaChanges formulaSettings = null)
		{
			lock (m_DeployLock)
			{
				if (null != formulaSettings)
				{
					if (m_lstFormulasToUpdate.Contains(formulaSettings))
						m_lstFormulasToUpdate.Remove(formulaSettings);
					m_lstFormulasToUpdate.Add(formulaSettings);
				}
			}
			lock(m_NrOfFormulaUpdatesBusyLock)
			{
				percLib32.PERC_ASSERT(m_NrOfFormulaUpdatesBusy > 0, string.Format("Unexpected EndDeploymentToMainframe method call"), percLib32.PercSeverity.percFatal);
				// A call made without an open bracket trips the fatal assert. The count stays at
				// zero and the update loop below still runs.
				if (m_NrOfFormulaUpdatesBusy > 0)
				{
					m_NrOfFormulaUpdatesBusy--;
					m_bDeployNodes |= bDeployNodes;
					if(m_NrOfFormulaUpdatesBusy > 0)
					{
						//nothing to do
						return;
					}
				}
			}
			UpdateAndDeployNodesInMainframe();
		}

		/// <summary>
		/// Applies queued formula changes and deferred checks, then either deploys or replays a
		/// stored deployment result. The queue is copied and emptied under m_DeployLock, so
		/// EndFormulaUpdate can keep queuing while the copy is processed. A call that arrives while
		/// the loop is running only sets m_bUpdateAndDeployAgain and returns. The running loop then
		/// takes the newly queued changes in another pass.
		/// </summary>
		private void UpdateAndDeployNodesInMainframe()
		{
			ReadOnlyCollection<RTFormula.FormulaChanges> lstFormulasToUpdate;
			bool bTemp;
			lock (m_DeployLock)
			{
				if (m_bUpdating)
				{
					m_bUpdateAndDeployAgain = true;
					return;
				}
				m_bUpdating = true;
				lstFormulasToUpdate = new ReadOnlyCollection<RTFormula.FormulaChanges>(new List<RTFormula.FormulaChanges>(m_lstFormulasToUpdate));
				m_lstFormulasToUpdate.Clear();
			}
			bTemp = true;
			while(bTemp)
			{
				foreach (RTFormula.FormulaChanges formulaSettings in lstFormulasToUpdate)
				{
					if (null == formulaSettings.Formula)
						continue;
					// Disposing a formula removes nodes, so the request forces a deployment even
					// when nothing else changed.
					if (formulaSettings.DisposeFormula)
					{
						formulaSettings.Formula.Dispose(bDisconnect: false);
						m_bDeployNodes = true;
						continue;
					}
					// Formulas that were disposed after being queued are skipped.
					if (formulaSettings.Formula.IsDisposedOrDisposing)
						continue;
					if (formulaSettings.UpdateChannel)
					{
						// PerformUpdateChannel reports whether the channel change needs a
						// deployment.
						m_bDeployNodes |= formulaSettings.Formula.PerformUpdateChannel();
					}
					if (formulaSettings.ScalarValue.HasValue)
					{
						formulaSettings.Formula.PerformSetScalarValue(formulaSettings.ScalarValue.Value);
					}
				}
				// Checks that were flagged while the bracket was open run here, after the bracket
				// has closed.
				if(m_bRenumberBusIndexesDuringUpdate)
				{
					m_bRenumberBusIndexesDuringUpdate = false;
					RenumberBusIndexes();
				}
				if (m_bCheckPublishToFieldBusAllowedDuringUpdate)
				{
					m_bCheckPublishToFieldBusAllowedDuringUpdate = false;
					CheckPublishToFieldBusAllowed();
				}
				if (m_bCheckFunctionParameterDeploymentDuringUpdate)
				{
					m_bCheckFunctionParameterDeploymentDuringUpdate = false;
					CheckFunctionParameterDeployment();
				}
				// When no deployment is needed, any deployment result that RTFDBDeploymentFinished
				// stored during this update is delivered instead. It is taken and cleared under
				// m_objSupress, so it is fired only once.
				if (m_bDeployNodes)
				{
					DeployNodes();
				}
				else
				{
					CtrlRTFormulaDBDeploymentReason? reason=null;
					CtrlRTFormulaDBResult? status = null;
					lock (m_objSupress)
					{
						reason = m_DeploymentReason;
						m_DeploymentReason = null;
						status = m_DeploymentStatus;
						m_DeploymentStatus = null;
					}
					if(reason!=null && status != null)
					{
						DeploymentFinished((CtrlRTFormulaDBDeploymentReason)reason, (CtrlRTFormulaDBResult)status, true);
					}
				}
				// m_bUpdating stays set while another pass is owed, so concurrent callers keep
				// deferring to this loop. It is cleared only on the final pass, under the same
				// lock the callers test.
				lock (m_DeployLock)
				{
					bTemp = m_bUpdateAndDeployAgain;
					m_bUpdateAndDeployAgain = false;
					if (bTemp)
					{
						lstFormulasToUpdate = new ReadOnlyCollection<RTFormula.FormulaChanges>(new List<RTFormula.FormulaChanges>(m_lstFormulasToUpdate));
						m_lstFormulasToUpdate.Clear();
					}
					else
					{
						m_bUpdating = false;
					}
				}
			}
		}

		/// <summary>
		/// Deploys only when idle and not disposing. Any stored deployment result and the pending
		/// flag are cleared before the mainframe call, because the deployment started here sends
		/// its own finished event. The returned status becomes DeploymentStatus.
		/// </summary>
		internal void DeployNodes()
		{
			if (DisposedOrDisposing)
				return;
			if (!IsIdle)
				return;
			lock(m_objSupress)
			{
				m_DeploymentReason = null;
				m_DeploymentStatus = null;
			}
			m_bDeployNodes = false;
			CtrlRTFormulaDBResult status = MainFrame.DeployNodes();
			DeploymentStatus = status;
		}

		/// <summary>
		/// Status from the last deployment or finished notification; it is 0 after a read-only
		/// initialization.
		/// </summary>
		public CtrlRTFormulaDBResult DeploymentStatus { get; private set; } = 0;

		internal delegate void VoidDelegate();
		private void InvokeMTA(VoidDelegate target)
		{
			if(ApartmentState.STA == Thread.CurrentThread.GetApartmentState())
			{
				IAsyncResult async = target.BeginInvoke(null, "");
				target.EndInvoke(async);
				return;
			}
			target.Invoke();
		}

		/// <summary>
		/// Runs inside an update bracket with events held. Lines filled from the mainframe then
		/// raise one merged range when the finally block releases suppression, and EndFormulaUpdate
		/// handles any deploy or checks they caused. With Idle false, only the sheet text is read.
		/// With Idle true, the mainframe nodes are cleared first, the text is read, the field-bus
		/// mode is checked and statuses are resent.
		/// </summary>
		private void InitializeRTFDB(bool Idle)
		{
			try
			{
				StartFormulaUpdate();
				SupressEvents(true);
				if (!Idle)
				{
					GetFormulaSheetContentsFromMF();
					DeploymentStatus = 0;
					return;
				}
				if(Idle)
				{
					ClearAllNodes();
				}
				GetFormulaSheetContentsFromMF();
				CtrlMainFrame mainframe = RTFormulasManager.Instance.GetMainframe(this);
				if (null != mainframe)
				{
					// Removing the handler before adding it keeps a single subscription when
					// initialization runs again, as it does in Resync.
					mainframe.FieldBusSettingsChanged -= mainframe_FieldBusSettingsChanged;
					mainframe.FieldBusSettingsChanged += mainframe_FieldBusSettingsChanged;
					// configMode starts at the maximum enum value and is overwritten by
					// GetFieldBusSettings; the other outputs are not used afterwards.
					CtrlFieldBusConfigurationMode configMode = CtrlFieldBusConfigurationMode.cfbConfigModeMax;
					Double MinimumLatency = 0.0;
					bool OverrideLatency = false;
					Double UserDefinedLatency = 0.0;
					mainframe.GetFieldBusSettings(CtrlFieldBusSettingItem.cfbMaskConfigMode, out configMode, out MinimumLatency, out OverrideLatency, out UserDefinedLatency);
					CheckMaxAllowedEtherCATOutputs(configMode);
					CheckPublishToFieldBusAllowed();
				}
				// Statuses resent while events are still held are deferred per node. They are
				// applied when the finally block releases suppression.
				ResendDeploymentStatuses();
			}
			finally
			{
				SupressEvents(false);
				EndFormulaUpdate();
			}
		}

		/// <summary>
		/// Rebuilds the two built-in constants each time the sheet is read, disposing the old ones
		/// with disconnect. Values are written with the invariant culture, so the decimal separator
		/// is always a point whatever the user locale.
		/// </summary>
		private void InitializeSystemFormulas()
		{
			foreach (RTFormula formula in m_SystemFormulas)
			{
				if (null != formula)
				{
					formula.Dispose(bDisconnect: true);	//delete all formulas
				}
			}
			m_SystemFormulas.Clear();
			RTSystemConstant PiFormula = new RTSystemConstant(this, 1, 900);
			PiFormula.Expression = Math.Acos(-1.0).ToString(CultureInfo.InvariantCulture);
			PiFormula.Name = "Pi";
			m_SystemFormulas.Add(PiFormula);
			RTSystemConstant eFormula = new RTSystemConstant(this, 1, 901);
			eFormula.Expression = Math.Exp(1.0).ToString(CultureInfo.InvariantCulture);
			eFormula.Name = "e";
			m_SystemFormulas.Add(eFormula);
		}

		/// <summary>
		/// Reacts only when the configuration-mode bit is set in Mask; other field-bus setting
		/// changes are ignored.
		/// </summary>
		void mainframe_FieldBusSettingsChanged(object sender, CtrlFieldBusSettingItem Mask, CtrlFieldBusConfigurationMode ConfigMode, double MinimumLatency, bool OverrideLatency, double UserDefinedLatency)
		{
			if((int)CtrlFieldBusSettingItem.cfbMaskConfigMode == ((int)Mask& (int)CtrlFieldBusSettingItem.cfbMaskConfigMode))
			{
				CheckMaxAllowedEtherCATOutputs(ConfigMode);
				CheckPublishToFieldBusAllowed();
			}
		}

		/// <summary>
		/// Cached answer, refreshed by CheckPublishToFieldBusAllowed.
		/// </summary>
		internal bool PublishToFieldBusAllowed
		{
			get
			{
				return m_PublishToFieldBusAllowed;
			}
		}

		/// <summary>
		/// Before any mode has been accepted, this returns the cached value. Otherwise publishing
		/// is allowed while at least one bus slot is free. With 4 frame slots (limit 100), 99
		/// publishing formulas still allow it and 100 do not.
		/// </summary>
		internal bool PublishToFieldBusAllowedInternal()
		{
			if(m_EtherCATConfigMode==null)
			{
				return m_PublishToFieldBusAllowed;
			}
			int nMaxAllowedBusIndexes = GetMaxAllowedBusIndexes((CtrlFieldBusConfigurationMode)m_EtherCATConfigMode);
			return GetMaxUsedBusIndexes() < nMaxAllowedBusIndexes;
		}

		/// <summary>
		/// Recomputes the cached allowance, or defers to the update loop while a bracket is open.
		/// Only when the answer changes does each formula that is not publishing raise its
		/// property-changed event. The suppression around the loop merges those events into one
		/// properties range, fired at the release.
		/// </summary>
		private void CheckPublishToFieldBusAllowed()
		{
			if (DisposedOrDisposing)
				return;
			if(FormulaUpdateBusy)
			{
				m_bCheckPublishToFieldBusAllowedDuringUpdate = true;
				return;
			}
			bool m_PublishToFieldBusLast = m_PublishToFieldBusAllowed;
			m_PublishToFieldBusAllowed = PublishToFieldBusAllowedInternal();
			if(m_PublishToFieldBusLast == m_PublishToFieldBusAllowed)
			{
				return;
			}
			SupressEvents(true);
			lock (m_FormulasLock)
			{
				foreach (RTFormula formula in m_Formulas)
				{
					if(!formula.PublishToFieldBus)
					{
						formula.FireFormulaPropertiesChanged();
					}
				}
			}
			SupressEvents(false);
		}

		/// <summary>
		/// Counts formulas that publish to the field bus and whose result type allows it. Unlike
		/// RenumberBusIndexes, it does not check IsEnabled.
		/// </summary>
		private int GetMaxUsedBusIndexes()
		{
			int nMaxUsedBusIndexes = 0;
			lock (m_FormulasLock)
			{
				foreach (RTFormula scriptLine in m_Formulas)
				{
					if (scriptLine.PublishToFieldBus && scriptLine.PublishToFieldBusAllowedByResultType)
					{
						nMaxUsedBusIndexes++;
					}
				}
			}
			return nMaxUsedBusIndexes;
		}

		/// <summary>
		/// Maps the frame-slot configuration to the number of bus indexes allowed. Unspecified and
		/// unlisted modes get 200.
		/// </summary>
		private int GetMaxAllowedBusIndexes(CtrlFieldBusConfigurationMode configMode)
		{
			int nMaxAllowedBusIndexes = 200;
			switch (configMode)
			{
				case CtrlFieldBusConfigurationMode.cfbConfigMode12FrameSlots:
					nMaxAllowedBusIndexes = 240;
					break;
				case CtrlFieldBusConfigurationMode.cfbConfigMode2FrameSlots:
					nMaxAllowedBusIndexes = 50;
					break;
				case CtrlFieldBusConfigurationMode.cfbConfigMode4FrameSlots:
					nMaxAllowedBusIndexes = 100;
					break;
				case CtrlFieldBusConfigurationMode.cfbConfigMode8FrameSlots:
					nMaxAllowedBusIndexes = 200;
					break;
				case CtrlFieldBusConfigurationMode.cfbConfigMode6FrameSlots:
					nMaxAllowedBusIndexes = 150;
					break;
				case CtrlFieldBusConfigurationMode.cfbConfigModeUnspecified:
				default:
					nMaxAllowedBusIndexes = 200;
					break;
			}
			return nMaxAllowedBusIndexes;
		}

		/// <summary>
		/// Accepts configMode when the publishing formulas fit, e.g. 80 publishing formulas with 4
		/// frame slots (limit 100). Otherwise it asks the user. On Yes, publishing is switched off
		/// for the formulas whose bus index exceeds the limit, inside an update bracket, and the
		/// mode is accepted. On No, the mainframe is set back to the previously accepted mode, or
		/// to 8 frame slots if none was accepted yet.
		/// </summary>
		private void CheckMaxAllowedEtherCATOutputs(CtrlFieldBusConfigurationMode configMode)
		{
			int nMaxAllowedBusIndexes = GetMaxAllowedBusIndexes(configMode);
			if (GetMaxUsedBusIndexes() <= nMaxAllowedBusIndexes)
			{
				m_EtherCATConfigMode = configMode;
				return;
			}
			string strCaption = Properties.Resources.IDS_ETHERCAT_EXCEEDED_CAPTION;
			string strText = string.Format(Properties.Resources.IDS_ETHERCAT_EXCEEDED_MESSAGE, Environment.NewLine);
			if(DialogResult.Yes==PerceptionMessageBox.Show(null, strText, strCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1))
			{
				StartFormulaUpdate();
				List<RTFormula> lstFormulasToDisable = new List<RTFormula>();
				lock (m_FormulasLock)
				{
					// Walks from the last line upward and stops at the first publishing formula
					// within the limit, so only the tail beyond the limit is collected. This
					// relies on bus indexes rising with line number, as RenumberBusIndexes assigns
					// them.
					for (int i = m_Formulas.Count - 1; i >= 0; i--)
					{
						RTFormula formula = m_Formulas[i];
						if (formula.PublishToFieldBus && formula.PublishToFieldBusAllowedByResultType)
						{
							if (formula.FieldBusIndex > nMaxAllowedBusIndexes)
							{
								lstFormulasToDisable.Add(formula);
							}
							else
							{
								break;
							}
						}
					}
				}
				// Because PublishToFieldBus is set inside the bracket, any renumbering or
				// allowance check it triggers is flagged and runs once at EndFormulaUpdate.
				foreach (RTFormula formula in lstFormulasToDisable)
				{
					formula.PublishToFieldBus = false;
				}
				EndFormulaUpdate();
				m_EtherCATConfigMode = configMode;
				return;
			}
			//restore
			CtrlMainFrame mainframe = RTFormulasManager.Instance.GetMainframe(this);
			if(null!=mainframe)
			{
				CtrlFieldBusConfigurationMode newMode = CtrlFieldBusConfigurationMode.cfbConfigMode8FrameSlots;
				if (m_EtherCATConfigMode != null)
				{
					newMode = (CtrlFieldBusConfigurationMode)m_EtherCATConfigMode;
				}
				mainframe.SetFieldBusSettings(CtrlFieldBusSettingItem.cfbMaskConfigMode, newMode, 0.0, false, 0.0);
			}
		}

		private CtrlRTFormulaDBResult ClearAllNodes()
		{
			return MainFrame.ClearAll();
		}

		private CtrlRTFormulaDBResult ResendDeploymentStatuses()
		{
			return MainFrame.ResendDeploymentStatuses();
		}

		private CtrlRTFormulaDBResult GetFormulaSheetContentsFromMF()
		{
			InitializeSystemFormulas();
			List<int> lines;
			List<string> texts;
			CtrlRTFormulaDBResult status = MainFrame.GetAllText(out lines, out texts);
			int MaxFilledMFLine = 1;
			lock (m_FormulasLock)
			{
				foreach (RTFormula formula in m_Formulas)
				{
					formula.Clear();
				}
			}
			// If GetAllText fails, the formulas stay cleared and only the trailing delete and the
			// change event follow.
			if (status == CtrlRTFormulaDBResult.drcSuccess)
			{
				using (List<int>.Enumerator line_enumerator = lines.GetEnumerator())
				{
					using (List<string>.Enumerator text_enumerator = texts.GetEnumerator())
					{
						while (line_enumerator.MoveNext() && text_enumerator.MoveNext())
						{
							int line = line_enumerator.Current;
							string text = text_enumerator.Current;
							MaxFilledMFLine = Math.Max(MaxFilledMFLine, line);
							RTFormula formula = null;
							lock (m_FormulasLock)
							{
								if (line > m_Formulas.Count)
									Insert(line);
								formula = this[line];
							}
							if (null != formula)
							{
								RTFormulaParser.SetFormulaByStorageText(formula, text);
							}
						}
					}
				}
			}
			if (IsIdle)
			{
				Delete(MaxFilledMFLine + 1, Count - MaxFilledMFLine);
			}
			FireAllLinesChanged();
			return status;
		}

		#endregion
		#region implementation

		/// <summary>
		/// Empties the sheet down to MIN_FORMULA_COUNT fresh blank lines. The old formulas are
		/// unhooked first, so their clearing does not call the handlers here. They are collected
		/// under the lock, then cleared in the mainframe and disposed after the lock is released.
		/// On the first call m_Formulas is null and is created here.
		/// </summary>
		public void Clear()
		{
			List<RTFormula> lstFormulas = new List<RTFormula>();
			StartFormulaUpdate();
			SupressEvents(true);
			UnhookFormulas();
			lock (m_FormulasLock)
			{
				if (null != m_Formulas)
				{
					foreach (RTFormula formula in m_Formulas)
					{
						lstFormulas.Add(formula);
					}
					m_Formulas.Clear();
				}
				else
				{
					m_Formulas = new List<RTFormula>();
				}
				ValidateEndOfList();
			}
			foreach (RTFormula formula in lstFormulas)
			{
				formula.ClearTextLineInMainframe();
				formula.Dispose();
			}

			// One range covering all the new lines is recorded while events are held and fired at
			// the release below.
			FireLinesChanged(1, Count);
			SupressEvents(false);
			EndFormulaUpdate();
		}

		/// <summary>
		/// Renumbering runs, or is flagged during a bracket, before the line and its error status
		/// are reported.
		/// </summary>
		private void OnFormulaChanged(RTFormula formula)
		{
			int nLine = formula.LineNumber;
			RenumberBusIndexes();
			FireLinesChanged(nLine, nLine);
			FireFormulaErrorStatusChanged(formula);
		}

		/// <summary>
		/// The property change is reported first. Renumbering and the field-bus allowance check
		/// follow, and each is deferred to the update loop during a bracket.
		/// </summary>
		private void OnFormulaPropertiesChanged(RTFormula formula)
		{
			int nLine = formula.LineNumber;
			FireLinePropertiesChanged(nLine, nLine);
			RenumberBusIndexes();
			CheckPublishToFieldBusAllowed();
		}

		private void OnRTFormulaScalarValueChanged(RTFormula formula)
		{
			CheckFunctionParameterDeployment();
		}

		/// <summary>
		/// Passes the change to every formula as a deployment-finished notification with zero
		/// reason and status, without raising FormulasDeploymentFinished; DeploymentStatus becomes
		/// 0. During a bracket this is deferred to the update loop.
		/// </summary>
		private void CheckFunctionParameterDeployment()
		{
			if (FormulaUpdateBusy)
			{
				m_bCheckFunctionParameterDeploymentDuringUpdate = true;
				return;
			}
			DeploymentFinished(0, 0, false);
		}

		private void FireLinesChanged(int StartLine, int EndLine)
		{
			if (EventsSupressed)
			{
				LineChangedInfo info = new LineChangedInfo(StartLine, EndLine);
				lock (m_objSupress)
				{
					info.Add(m_LineChangedInfo);
					m_LineChangedInfo = info;
				}
				return;
			}
			if (null != LinesChanged)
			{
				LinesChanged(StartLine, EndLine);
			}
		}

		private void FireLinePropertiesChanged(int StartLine, int EndLine)
		{
			if (EventsSupressed)
			{
				LineChangedInfo info = new LineChangedInfo(StartLine, EndLine);
				lock (m_objSupress)
				{
					info.Add(m_LinePropertiesChangedInfo);
					m_LinePropertiesChangedInfo = info;
				}
				return;
			}
			if (null != LinesPropertiesChanged)
			{
				LinesPropertiesChanged(StartLine, EndLine);
			}
		}

		/// <summary>
		/// Unlike line changes, an error-status change raised while events are held is dropped
		/// rather than merged.
		/// </summary>
		private void FireFormulaErrorStatusChanged(RTFormula formula)
		{
			if (EventsSupressed)
			{
				//no deferring of this event
				return;
			}
			if (null != ErrorStatusChanged)
			{
				ErrorStatusChanged(formula.LineNumber, formula.ErrorInfos);
			}
		}

		#region Events

		public event RTLinesChangedEvent LinesChanged;

		public event RTLinesChangedEvent LinesPropertiesChanged;

		public event RTErrorStatusChangedEvent ErrorStatusChanged;

		public event RTDeploymentFinishedEvent FormulasDeploymentFinished;
		#endregion

		#endregion
		#region IEnumerable

		/// <summary>
		/// Enumerates the live list, whereas GetRTFormulas returns a copy.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			lock (m_FormulasLock)
			{
				return m_Formulas.GetEnumerator();
			}
		}
		#endregion

		#region indexer
		/// <summary>
		/// Lines are 1-based. Zero, negative or past-the-end numbers return null rather than
		/// throwing.
		/// </summary>
		public RTFormula this[int LineNumber]
		{
			get
			{
				ReadOnlyCollection<RTFormula> lines = GetRTFormulas();
				if (LineNumber <= 0 || LineNumber > lines.Count)
				{
					return null;
				}
				return lines[LineNumber - 1];
			}

		}
		/// <summary>
		/// Returns the first formula in line order with exactly that name, or null if there is
		/// none.
		/// </summary>
		public RTFormula this[string Name]
		{
			get
			{
				foreach (RTFormula formula in GetRTFormulas())
				{
					if (formula.Name == Name)
					{
						return formula;
					}
				}
				return null;
			}

		}
		#endregion
		#region Count
		/// <summary>
		/// Counts line formulas only; the system constants are not included.
		/// </summary>
		public int Count
		{
			get { return GetRTFormulas().Count; }
		}
		#endregion
		#region Delete
		public void Delete(int line)
		{
			Delete(line, 1);
		}

		/// <summary>
		/// A formula without a positive line number is ignored.
		/// </summary>
		public void Delete(RTFormula formula)
		{
			int line = formula.LineNumber;
			if (line > 0)
			{
				Delete(line, 1);
			}
		}

		public void Delete(int line, int count)
		{
			List<RTFormula> deletedFormulas=new List<RTFormula>();
			List<Tuple<RTFormula, int>> movedFormulas = new List<Tuple<RTFormula, int>>();
			int oldCount = 0;
			lock (m_FormulasLock)
			{
				oldCount = m_Formulas.Count;
				line--;
				if (line < 0)
					return;
				if (line >= m_Formulas.Count)
					return;
				if (line + count > m_Formulas.Count)
					count = m_Formulas.Count - line;
				SupressEvents(true);
				for (int i = 0; i < count; i++)
				{
					RTFormula formula = m_Formulas[line + i];
					deletedFormulas.Add(formula);
				}
				for (int i = line + count; i < m_Formulas.Count; i++)
				{
					RTFormula formula = m_Formulas[i];
					movedFormulas.Add(new Tuple<RTFormula, int>(formula, i - count + 1));
				}
				m_Formulas.RemoveRange(line, count);
				ValidateEndOfList();
			}
			foreach (RTFormula formula in deletedFormulas)
			{
				UnhookFormula(formula);
				formula.ClearTextLineInMainframe();
				formula.Dispose();
			}
			foreach (Tuple<RTFormula, int> move in movedFormulas)
			{
				move.Item1.LineNumber = move.Item2;
			}
			RenumberBusIndexes();
			CheckPublishToFieldBusAllowed();
			// One range from the first removed line to the old last line is reported, because
			// every line in it changed content.
			FireLinesChanged(line + 1, oldCount);
			SupressEvents(false);
		}
		#endregion
		#region Insert
		public void Insert(int line)
		{
			Insert(line, 1);
		}

		public void Insert(int line, int count)
		{
			List<Tuple<RTFormula, int>> movedFormulas = new List<Tuple<RTFormula, int>>();
			lock (m_FormulasLock)
			{
				line--;
				if (count <= 0)
					return;
				if (line < 0)
					return;
				SupressEvents(true);
				if (line >= m_Formulas.Count)
				{
					count += line-m_Formulas.Count;
					line = m_Formulas.Count;
				}
				for (int i = 0; i < count; i++)
				{
					int nRealLine = line + i + 1;
					RTFormula formula = new RTFormula(this, nRealLine, "RTFormulas.", -1);
					m_Formulas.Insert(nRealLine-1, formula);
					HookFormula(formula);
				}
				for (int i = m_Formulas.Count - 1; i >= line + count; i--)
				{
					RTFormula formula = m_Formulas[i];
					movedFormulas.Add(new Tuple<RTFormula, int>(formula, i + 1));
				}
				ValidateEndOfList();
			}
			foreach (Tuple<RTFormula, int> move in movedFormulas)
			{
				move.Item1.LineNumber = move.Item2;
			}
			RenumberBusIndexes();
			CheckPublishToFieldBusAllowed();
			FireLinesChanged(line + 1, m_Formulas.Count);
			SupressEvents(false);
		}
		#endregion

		private void RenumberBusIndexes()
		{
			if (DisposedOrDisposing)
				return;
			if (FormulaUpdateBusy)
			{
				m_bRenumberBusIndexesDuringUpdate = true;
				return;
			}
			UnhookFormulas();
			SupressEvents(true);
			List<Tuple<RTFormula, int>> movedFormulas = new List<Tuple<RTFormula, int>>();
			lock (m_FormulasLock)
			{
				int nBusIndex = 1;
				for (int i = 0; i < m_Formulas.Count; i++)
				{
					RTFormula formula = m_Formulas[i];
					if (formula.IsEnabled() && formula.PublishToFieldBus && formula.PublishToFieldBusAllowedByResultType)
					{
						movedFormulas.Add(new Tuple<RTFormula, int>(formula, nBusIndex));
						nBusIndex++;
					}
				}
			}
			foreach (Tuple<RTFormula, int> move in movedFormulas)
			{
				move.Item1.FieldBusIndex = move.Item2;
			}
			SupressEvents(false);
			HookFormulas();
		}

		#region events
		private void UnhookFormulas()
		{
			foreach (RTFormula formula in GetRTFormulas())
			{
				if (null != formula)
					UnhookFormula(formula);
			}
		}

		private void HookFormulas()
		{
			foreach (RTFormula formula in GetRTFormulas())
			{
				if (null != formula)
					HookFormula(formula);
			}
		}

		private void UnhookFormula(RTFormula formula)
		{
			if (null == formula)
				return;
			formula.FormulaChanged -= OnFormulaChanged;
			formula.FormulaPropertiesChanged -= OnFormulaPropertiesChanged;
			formula.RTFormulaScalarValueChanged -= OnRTFormulaScalarValueChanged;
		}

		private void HookFormula(RTFormula formula)
		{
			if (null == formula)
				return;
			formula.FormulaChanged += OnFormulaChanged;
			formula.FormulaPropertiesChanged += OnFormulaPropertiesChanged;
			formula.RTFormulaScalarValueChanged += OnRTFormulaScalarValueChanged;
		}
		#endregion

		private bool DisposedOrDisposing
		{
			get
			{
				return m_bDisposing || m_bDisposed;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Marks disposing first, so deploys, renumbering and allowance checks started by the steps
		/// below return early. It then releases the subscriptions, the critical problem and the
		/// problem container. Finally it disposes the system and line formulas with true, and the
		/// sources object if it is disposable.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			m_bDisposing = true;
			if (disposing)
			{
				UnhookFormulas();
				UpdatePerformanceManager.EndDeferUpdates -= UpdatePerformanceManager_EndDeferUpdates;
				if (null != m_AcquisitionState)
					m_AcquisitionState.AcquisitionStateChanged -= new AcquisitionStateChangedDelegate(OnAcquisitionStateChanged);
				if(null!=m_ProblemContainer)
					m_ProblemContainer.RemoveProblem(this, ProblemType.Critical);
				if (null != m_ProblemContainer)
					m_ProblemContainer.Dispose();
				m_ProblemContainer = null;
				CtrlMainFrame mainframe = RTFormulasManager.Instance.GetMainframe(this);
				if(null!=mainframe)
				{
					mainframe.FieldBusSettingsChanged -= mainframe_FieldBusSettingsChanged;
				}
				lock (m_FormulasLock)
				{
					for (int i = 0; i < m_SystemFormulas.Count; i++)
					{
						RTFormula formula = m_SystemFormulas[i];
						if (null != formula)
						{
							formula.Dispose(true);// deletes all formulas that are stored with this object and is owner of this object
						}
					}
					for (int i = 0; i < m_Formulas.Count; i++)
					{
						RTFormula formula = m_Formulas[i];
						if (null != formula)
						{
							formula.Dispose(true);// deletes all formulas that are stored with this object and is owner of this object
						}
					}
				}
				IDisposable disposableSources = m_Sources as IDisposable;
				if (null != disposableSources)
					disposableSources.Dispose();
			}
			m_bDisposed = true;
			m_bDisposing = false;
		}
		#endregion

		/// <summary>
		/// Appends hooked blank formulas until the sheet has MIN_FORMULA_COUNT lines; a longer
		/// sheet is left as is. Each caller here holds m_FormulasLock.
		/// </summary>
		private void ValidateEndOfList()
		{
			while (m_Formulas.Count < MIN_FORMULA_COUNT)
			{
				int nNewLineNr = m_Formulas.Count + 1;
				RTFormula formula = new RTFormula(this, nNewLineNr, "RTFormulas.", -1);
				m_Formulas.Add(formula);
				HookFormula(formula);
			}
		}
		#region serialization

		// Deserialization constructor
		private RTFormulas(SerializationInfo info,
		StreamingContext context)
		{
			// Clear builds the blank sheet first. Each saved formula then replaces the placeholder
			// at its saved line, and the sheet is extended when that line lies beyond it. The
			// placeholder is unhooked and disposed by the using block, and the saved formula is
			// given this owner and hooked. If either list is missing or their lengths differ, the
			// sheet stays blank.
			m_Formulas = null;
			Clear();
			// Get the values from info and assign them to the appropriate properties
			List<RTFormula> newFormulas = Tools.GetValue<List<RTFormula>>(info, "Formulas", null);
			List<int> indexes = Tools.GetValue<List<int>>(info, "Indexes", null);
			if (null != newFormulas && null != indexes && newFormulas.Count == indexes.Count)
			{
				for (int i = 0; i < indexes.Count; i++)
				{
					int index = indexes[i];
					if (m_Formulas.Count < index)
						Insert(index);
					using (RTFormula formula = m_Formulas[index - 1])
					{
						UnhookFormula(formula);	//delete
					}
					m_Formulas[index - 1] = newFormulas[i];
					newFormulas[i].Owner = this;
					HookFormula(newFormulas[i]);
				}
			}
		}

		/// <summary>
		/// Writes two parallel lists: the non-empty formulas in line order and their line numbers.
		/// Empty lines are left out; the deserialization constructor recreates them as blanks.
		/// </summary>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			List<RTFormula> newFormulas = new List<RTFormula>(m_Formulas.Count);
			List<int> indexes = new List<int>(m_Formulas.Count);
			foreach (RTFormula formula in m_Formulas)
			{
				if (null != formula && !formula.IsEmpty())
				{
					newFormulas.Add(formula);
					indexes.Add(formula.LineNumber);
				}
			}
			// Add the values into the SerializationInfo object
			info.AddValue("Formulas", newFormulas);
			info.AddValue("Indexes", indexes);
		}
		#endregion

		#region ILO.Interops.Engine._ICtrlRTFormulaDBEvents Members
		/// <summary>
		/// Nestable: each true call must be matched by a false call. Only the release that brings
		/// the count to zero flushes held work, outside the lock, in this order: the merged
		/// properties range, the merged lines range, a full resync if the mainframe cleared all
		/// text meanwhile (which replaces both ranges), then deferred node statuses. A surplus
		/// release keeps the count at zero.
		/// </summary>
		public void SupressEvents(bool supress)
		{
			LineChangedInfo line = null;
			LineChangedInfo props = null;
			bool bResync = false;
			bool bReportDeploymentStatus = false;
			lock (m_objSupress)
			{
				if (supress)
				{
					m_nSupressCounter++;
				}
				else
				{
					m_nSupressCounter--;
					if (m_nSupressCounter <= 0)
					{
						m_nSupressCounter = 0;
						line = m_LineChangedInfo;
						m_LineChangedInfo = null;
						props = m_LinePropertiesChangedInfo;
						m_LinePropertiesChangedInfo = null;
						if (m_bTextLinesCleared)
						{
							//clear just this, we'll resync so, no more else is important
							props = null;
							line = null;
							bResync = true;
						}
						//in any other case we surely sync here, but if an event arrived already during irCleared, we would sync again (see above also)
						//even if we only would like to update one line
						m_bTextLinesCleared = false;

						bReportDeploymentStatus = (m_dicNodesDeferedDeploymentStatus.Count > 0);
					}
				}
			}
			if (null != props)
			{
				FireLinePropertiesChanged(props.StartLine, props.EndLine);
			}
			if (null != line)
			{
				FireLinesChanged(line.StartLine, line.EndLine);
			}
			if (bResync)
			{
				Resync();
			}
			if(bReportDeploymentStatus)
			{
				ProcessDeferedDeploymentStatus();
			}
		}

		private bool EventsSupressed
		{
			get
			{
				lock (m_objSupress)
				{
					return m_nSupressCounter != 0;
				}
			}
		}

		/// <summary>
		/// Reports every line as changed; while events are held this range is merged like any
		/// other.
		/// </summary>
		public void FireAllLinesChanged()
		{
			FireLinesChanged(1, m_Formulas.Count);
		}

		/// <summary>
		/// Full reload along the idle path: mainframe nodes are cleared, all text is reread and
		/// statuses are requested again.
		/// </summary>
		private void Resync()
		{
			InitializeRTFDB(true);
		}

		/// <summary>
		/// While events are held, the resync is only flagged and then performed by the final
		/// SupressEvents(false); otherwise it runs now. Exceptions are reported through the assert
		/// helper and not passed back to the mainframe.
		/// </summary>
		void ILO.Interops.Engine._ICtrlRTFormulaDBEvents.TextLinesCleared()
		{
			if (EventsSupressed)
			{
				lock (m_objSupress)
				{
					m_bTextLinesCleared = true;
				}
				return;
			}
			try
			{
				Resync();		//resync also fires the event where needed
			}
			catch (Exception ex)
			{
				percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
			}
		}

		/// <summary>
		/// Clears the matching local formula unless it is already empty. The call is ignored while
		/// events are held, and line numbers past the end of the sheet are ignored too.
		/// </summary>
		void ILO.Interops.Engine._ICtrlRTFormulaDBEvents.TextLineCleared(int lineNr)
		{
			if (EventsSupressed)
				return;
			try
			{
				ReadOnlyCollection<RTFormula> lines = GetRTFormulas();
				if (lines.Count >= lineNr)
				{
					RTFormula formula = lines[lineNr - 1];
					if (!formula.IsEmpty())
					{
						formula.Clear();
					}
				}
			}
			catch (Exception ex)
			{
				percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
			}
		}

		void ILO.Interops.Engine._ICtrlRTFormulaDBEvents.TextLineChanged(int lineNr, string text)
		{
			//do nothing
		}

		/// <summary>
		/// Unlike TextLinesCleared, a bulk change that arrives while events are held is dropped
		/// rather than deferred.
		/// </summary>
		void ILO.Interops.Engine._ICtrlRTFormulaDBEvents.TextLinesChanged()
		{
			if (EventsSupressed)
				return;
			try
			{
				Resync();
			}
			catch (Exception ex)
			{
				percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
			}
		}

		/// <summary>
		/// Packs the callback arguments into a NodeStatus. While events are held, only the latest
		/// status per node is kept for the release.
		/// </summary>
		void ILO.Interops.Engine._ICtrlRTFormulaDBEvents.RTFDBChannelDeploymentStatusChanged(
			int nodeId,
			CtrlRTFormulaDBResult status,
			Double latencyPenalty,
			int deploymentLocation,
			Double cpuLoad,
			Double syncStorageLoad,
			CtrlRTFormulaDBResultType resultType)
		{
			NodeStatus nodeStatus = new NodeStatus { Status = status, LatencyPenalty = latencyPenalty, DeploymentLocation = deploymentLocation, CPULoad = cpuLoad, SyncStorageLoad = syncStorageLoad, ResultType = resultType };
			if (EventsSupressed)
			{
				DeferedDeploymentStatus(nodeId, nodeStatus);
				return;
			}
			DeploymentStatusChanged(nodeId, nodeStatus);
		}

		/// <summary>
		/// A formula whose own channel is the node takes the status alone, and the search stops
		/// there. Otherwise every formula that contains the node receives it, so a node shared by
		/// several formulas updates all of them.
		/// </summary>
		private void DeploymentStatusChanged(int nodeId, NodeStatus nodeStatus)
		{
			try
			{
				ReadOnlyCollection<RTFormula> lines = GetRTFormulas();
				foreach (RTFormula formula in lines)
				{
					if (formula.ChannelID == nodeId)
					{
						formula.SetNodeDeploymentStatus(nodeId, nodeStatus.Status, nodeStatus.LatencyPenalty, nodeStatus.DeploymentLocation, nodeStatus.CPULoad, nodeStatus.SyncStorageLoad, nodeStatus.ResultType);
						return;
					}
				}
				foreach (RTFormula formula in lines)
				{
					if (formula.ContainsNode(nodeId))
					{
						formula.SetNodeDeploymentStatus(nodeId, nodeStatus.Status, nodeStatus.LatencyPenalty, nodeStatus.DeploymentLocation, nodeStatus.CPULoad, nodeStatus.SyncStorageLoad, nodeStatus.ResultType);
					}
				}
			}
			catch (Exception ex)
			{
				percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
			}
		}

		private void DeferedDeploymentStatus(int nodeId, NodeStatus nodeStatus)
		{
			lock(m_objSupress)
			{
				if (m_dicNodesDeferedDeploymentStatus.ContainsKey(nodeId))
				{
					m_dicNodesDeferedDeploymentStatus[nodeId] = nodeStatus;
				}
				else
				{
					m_dicNodesDeferedDeploymentStatus.Add(nodeId, nodeStatus);
				}
			}
		}

		/// <summary>
		/// Swaps in an empty dictionary under the lock, so statuses that arrive during processing
		/// are kept for the next release. The taken statuses are applied outside the lock.
		/// </summary>
		private void ProcessDeferedDeploymentStatus()
		{
			Dictionary<int, NodeStatus> dicNodesStatus = null;
			lock(m_objSupress)
			{
				dicNodesStatus = m_dicNodesDeferedDeploymentStatus;
				m_dicNodesDeferedDeploymentStatus = new Dictionary<int, NodeStatus>();
			}
			if (null == dicNodesStatus)
				return;
			foreach (KeyValuePair<int, NodeStatus> entry in dicNodesStatus)
			{
				DeploymentStatusChanged(entry.Key, entry.Value);
			}
		}

		/// <summary>
		/// While a deployment is owed, the update loop runs, or events are held, the result is
		/// stored instead of reported, and only the latest result is kept. If the loop is running,
		/// it is asked to make another pass, whose no-deploy branch fires the stored result.
		/// Otherwise every formula is told and the event fires at once.
		/// </summary>
		void ILO.Interops.Engine._ICtrlRTFormulaDBEvents.RTFDBDeploymentFinished(CtrlRTFormulaDBDeploymentReason reason, CtrlRTFormulaDBResult status)
		{
			lock (m_DeployLock)
			{
				if (m_bDeployNodes || m_bUpdating || EventsSupressed)
				{
					lock (m_objSupress)
					{
						m_DeploymentReason = reason;
						m_DeploymentStatus = status;
						if (m_bUpdating)
						{
							m_bUpdateAndDeployAgain = true;
						}
						return;
					}
				}
			}
			DeploymentFinished(reason, status, true);
		}

		/// <summary>
		/// Tells each formula, records the status, raises FormulasDeploymentFinished if asked, then
		/// updates the critical problem. An exception from a formula stops notification of the
		/// remaining formulas and is reported; the status, event and problem steps still run.
		/// </summary>
		private void DeploymentFinished(CtrlRTFormulaDBDeploymentReason reason, CtrlRTFormulaDBResult status, bool fireEvent)
		{
			try
			{
				foreach (RTFormula formula in GetRTFormulas())
				{
					formula.DeploymentFinished(reason, status);
				}
			}
			catch (Exception ex)
			{
				percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
			}
			DeploymentStatus = status;
			if (fireEvent && null != FormulasDeploymentFinished)
			{
				FormulasDeploymentFinished(this, reason, status);
			}
			ReportProblem();
		}

		/// <summary>
		/// Acts only while the performance manager is in its refresh action; otherwise nothing
		/// changes until a later call, such as the one made when deferred updates end. A non-zero
		/// status raises a critical problem carrying the mainframe name and the status, and zero
		/// removes it.
		/// </summary>
		private void ReportProblem()
		{
			CtrlRTFormulaDBResult status = DeploymentStatus;
			if ((int)UpdatePerformanceManager.CurrentAction == (int)UpdatePerformanceManager.Action.DoRefresh && null != m_ProblemContainer)
			{
				if (status != 0)
				{
					m_ProblemContainer.ReportProblem(this, ProblemType.Critical, m_Mainframe?.MainFrameName, status);
				}
				else
				{
					m_ProblemContainer.RemoveProblem(this, ProblemType.Critical);
				}
			}
		}

		private void UpdatePerformanceManager_EndDeferUpdates(UpdatePerformanceManager.Action action)
		{
			ReportProblem();
		}

		void ILO.Interops.Engine._ICtrlRTFormulaDBEvents.RTFDBFunctionParametersChanged(int nodeId)
		{
			FunctionParametersChanged(nodeId);
		}

		/// <summary>
		/// Uses the same lookup as DeploymentStatusChanged: the formula that owns the node's
		/// channel alone, or else every formula containing the node.
		/// </summary>
		private void FunctionParametersChanged(int nodeId)
		{
			try
			{
				ReadOnlyCollection<RTFormula> lines = GetRTFormulas();
				foreach (RTFormula formula in lines)
				{
					if (formula.ChannelID == nodeId)
					{
						formula.FunctionParametersChanged();
						return;
					}
				}
				foreach (RTFormula formula in lines)
				{
					if (formula.ContainsNode(nodeId))
					{
						formula.FunctionParametersChanged();
					}
				}
			}
			catch (Exception ex)
			{
				percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
			}
		}
		#endregion

		/// <summary>
		/// Get Read-only "COPY" of the list of RTFormula
		/// </summary>
		/// <returns>List of RTFormula - not modifiable</returns>
		public ReadOnlyCollection<RTFormula> GetRTFormulas()
		{
			// A snapshot taken under the lock, so callers can iterate while lines are inserted or
			// deleted. Before the list exists, an empty collection is returned.
			lock (m_FormulasLock)
			{
				if (null == m_Formulas)
					return new ReadOnlyCollection<RTFormula>(new List<RTFormula>());
				return new ReadOnlyCollection<RTFormula>(new List<RTFormula>(m_Formulas));
			}
		}

		#region IProblemProvider Members

		//
		// Summary:
		//     Notifies that a problem was added
		public event ProblemDelegate ProblemAdded;
        //
        // Summary:
        //     Notifies that a problem was removed
        public event ProblemDelegate ProblemRemoved;
        //
        // Summary:
        //     Notifies that an aggregated problem was added
        public event ProblemDelegate AggregateProblemAdded;
        //
        // Summary:
        //     Notifies that an aggregated problem was removed
        public event ProblemDelegate AggregateProblemRemoved;
        //
        // Summary:
        //     Notifies that a problem provider name has changed
        public event ProblemProviderNameDelegate ProviderNameChanged;
        private void ProblemProviderNameChanged(string oldName, string newName)
        {
            if (null != ProviderNameChanged)
            {
                ProviderNameChanged(this, oldName, newName);
            }
        }
        //
        // Summary:
        //     Returns the number of immediate problem providers
        public int ProblemCount
        {
            get
            {
                // Zero once disposal has released the container.
                if (null != m_ProblemContainer)
                    return m_ProblemContainer.ProblemCount;
                return 0;
            }
        }
        //
        // Summary:
        //     Returns the number of immediate and aggregated problems
        public int AggregateProblemCount
        {
            get
            {
                if (null != m_ProblemContainer)
                    return m_ProblemContainer.AggregateProblemCount;
                return 0;
            }
        }
        //
        // Summary:
        //     Name of provider
        public string Name
        {
            get
            {
                return "Real-time Formulas";
            }
        }
        //
        // Summary:
        //     Returns the Type of problem provider
        public ProblemProviderType ProviderType
        {
            get
            {
                return ProblemProviderType.RTFormulas;
            }
        }
        //
        // Summary:
        //     Returns the parent of a problem provider
        public IProblemProvider Parent
        {
            // The owner passed to the constructor if it also implements IProblemProvider,
            // otherwise null.
            get
            {
                return GetProblemProviderParent() as IProblemProvider;
                
            }
        }

        //
        // Summary:
        //     Returns the problem at Index
        //
        // Parameters:
        //   Index - Index of the problem required
        public IProblem Problem(int Index)
        {
            if(null != m_ProblemContainer)
                return m_ProblemContainer.GetProblem(Index);
            return null;
        }
        //
        // Summary:
        //     Returns the aggregated problem at Index
        //
        // Parameters:
        //   Index - Index of the aggregated problem required
        public IProblem AggregateProblem(int Index)
        {
            if (null != m_ProblemContainer)
                return m_ProblemContainer.GetAggregateProblem(Index);
            return null;
        }
        //
        // Summary:
        //     Called by a child class to fire any subscribers to the ProblemAdded event
        //
        // Parameters:
        //   provider:
        //     Pointer back to an object which provided the problem
        //
        //   problem:
        //     The problem object on which has been added
        public void FireProblemAdded(IProblemProvider provider, IProblem problem)
        {
            if (null != ProblemAdded)
            {
                ProblemAdded(provider, problem);
            }
        }
        //
        // Summary:
        //     Called by a child class to fire any subscribers to the ProblemRemoved event
        //
        // Parameters:
        //   provider:
        //     Pointer back to an object which provided the problem
        //
        //   problem:
        //     The problem object which has been removed
        public void FireProblemRemoved(IProblemProvider provider, IProblem problem)
        {
            if (null != ProblemRemoved)
            {
                ProblemRemoved(provider,problem);
            }
        }
        //
        // Summary:
        //     Called by a child class to fire any subscribers to the AggregateProblemAdded
        //     event
        //
        // Parameters:
        //   provider:
        //     Pointer back to an object which provided the problem
        //
        //   problem:
        //     The problem object which has been added
        public void FireAggregateProblemAdded(IProblemProvider provider,IProblem problem)
        {
            // Aggregated problems are raised here and then handed to the parent owner, so they
            // climb the whole owner chain.
            if (null != AggregateProblemAdded)
            {
                AggregateProblemAdded(provider, problem);
            }
            IProblemProviderOwner owner = GetProblemProviderParent();
            if (null != owner)
            {
                owner.FireAggregateProblemAdded(provider, problem);
            }
        }
        //
        // Summary:
        //     Called by a child class to fire any subscribers to the AggregateProblemRemoved
        //     event
        //
        // Parameters:
        //   provider:
        //     Pointer back to an object which provided the problem
        //
        //   problem:
        //     The problem object which has been removed
        public void FireAggregateProblemRemoved(IProblemProvider provider, IProblem problem)
        {
            // Mirrors FireAggregateProblemAdded for removal, again passing the event up to the
            // parent owner.
            if (null != AggregateProblemRemoved)
            {
                AggregateProblemRemoved(provider, problem);
            }
            IProblemProviderOwner owner = GetProblemProviderParent();
            if (null != owner)
            {
                owner.FireAggregateProblemRemoved(provider, problem);
            }
        }
        //
        // Summary:
        //     Returns the immediate problem providers
        //
        // Parameters:
        //   providers:
        //     List of problem providers which are immediate
        public void GetChildProblemProviders(ref List<IProblemProvider> providers)
        {
            // Appends this object's child providers to the caller's list without clearing the list
            // first.
            providers.AddRange(m_lstLocalProviders);
        }
        //
        // Summary:
        //     Returns the parent of this object
        public IProblemProviderOwner GetProblemProviderParent()
        {
            return m_ProblemProviderParent;
        }

        readonly List<IProblemProvider> m_lstLocalProviders = new List<IProblemProvider>();

        public void AddChildProblemProvider(IProblemProvider provider)
        {
            // A provider is registered at most once.
            if (m_lstLocalProviders.Contains(provider))
                return;
            m_lstLocalProviders.Add(provider);
        }

        public void RemoveChildProblemProvider(IProblemProvider provider)
        {
            m_lstLocalProviders.Remove(provider);
        }

        #endregion //IProblemProvider
        #region IFormulas members

        IFormula IFormulas.GetFormulaByName(string name)
        {
            // Null or empty names match no formula.
            if (string.IsNullOrEmpty(name))
                return null;
            return this[name];
        }

        IFormula IFormulas.GetFormulaByName(string name, int maxIndex)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            RTFormula formula = this[name];
            if (formula == null)
                return null;
            if (maxIndex <= 0 || formula.LineNumber > maxIndex)
                return null;
            return formula;
        }

		#endregion

	}
}
