// Stand-in for a mainframe's real-time formula database: keeps the text lines and each formula's
// node graph, checks and "deploys" the graphs (every operand must refer to a node that exists) and
// reports the outcome to the connected event sinks. Scalar-only graphs are computed here; while a
// run goes, the stored scalar formulas are sampled (SampleRate per second) into the data pool as
// "Active.RTFormulas.<recorder>.<formula>".
using System;
using System.Collections.Generic;
using System.Linq;
using Perception.ILO.Interops.Engine;

namespace Perception.ILO.Engine
{
	public class CtrlRTFormulaDB : IRTFormulaDBWrapper
	{
		/// <summary>Argument id the sheet passes for an empty function argument.</summary>
		public const int NoNode = 899;

		public enum NodeKind { Scalar, Alias, PhysicalInput, Function }

		public class Node
		{
			public int Id;
			public NodeKind Kind;
			public double Value;
			public int Alias;
			public int Recorder, Channel, Bit;
			public CtrlRTFormulaDBOperation Operation;
			public List<int> Arguments = new List<int>();

			public override string ToString()
			{
				switch (Kind)
				{
					case NodeKind.Scalar: return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: scalar {1}", Id, Value);
					case NodeKind.Alias: return string.Format("{0}: alias of {1}", Id, Alias);
					case NodeKind.PhysicalInput: return string.Format("{0}: input recorder {1} channel {2}{3}", Id, Recorder, Channel, Bit >= 0 ? " bit " + Bit : "");
					default: return string.Format("{0}: {1}({2})", Id, Operation, string.Join(", ", Arguments));
				}
			}
		}

		public class Formula
		{
			public int Id;
			public string Name = string.Empty;
			public string Expression = string.Empty;
			public string Prefix = string.Empty;
			public bool CreateMonitor;
			public bool StorageEnabled;
			public string Units = string.Empty;
			public double UpperValue, LowerValue;
			public readonly List<Node> Nodes = new List<Node>();
			public CtrlRTFormulaDBResult Status;
			public CtrlRTFormulaDBResultType ResultType;
			internal string EntryName;
			/// <summary>The output: the last node added (children are added before their parents).</summary>
			public Node Top { get { return Nodes.Count > 0 ? Nodes[Nodes.Count - 1] : null; } }
		}

		private readonly object m_Lock = new object();
		private readonly SortedDictionary<int, string> m_TextLines = new SortedDictionary<int, string>();
		private readonly Dictionary<int, Formula> m_Formulas = new Dictionary<int, Formula>();
		private readonly List<_ICtrlRTFormulaDBEvents> m_Sinks = new List<_ICtrlRTFormulaDBEvents>();
		private readonly CtrlMainFrame m_Mainframe;

		internal CtrlRTFormulaDB(CtrlMainFrame mainframe)
		{
			m_Mainframe = mainframe;
			m_Mainframe.AcquisitionSystem.Groups.GroupAll.AcquisitionStateChanged += OnAcquisitionStateChanged;
		}

		#region sampling while a run goes
		public const double SampleRate = 100.0;
		private System.Threading.Timer m_Sampler;
		private DateTime m_RunStart;
		private long m_SamplesWritten;

		private void OnAcquisitionStateChanged(object sender, int running, int oneShot, int stopping, int paused, int idle)
		{
			lock (m_Lock)
			{
				if (running > 0 && m_Sampler == null)
				{
					m_RunStart = DateTime.UtcNow;
					m_SamplesWritten = 0;
					m_Sampler = new System.Threading.Timer(state => Sample(), null, 0, 20);
				}
				else if (running == 0 && m_Sampler != null)
				{
					m_Sampler.Dispose();
					m_Sampler = null;
				}
			}
		}

		private void Sample()
		{
			List<Tuple<string, double>> values = new List<Tuple<string, double>>();
			double[] times;
			lock (m_Lock)
			{
				if (m_Sampler == null)
					return;
				long due = (long)((DateTime.UtcNow - m_RunStart).TotalSeconds * SampleRate) + 1;
				if (due <= m_SamplesWritten)
					return;
				times = new double[due - m_SamplesWritten];
				for (int i = 0; i < times.Length; i++)
					times[i] = (m_SamplesWritten + i) / SampleRate;
				m_SamplesWritten = due;
				foreach (Formula formula in m_Formulas.Values)
				{
					double value;
					if (formula.StorageEnabled && formula.CreateMonitor && !string.IsNullOrEmpty(formula.Name) && TryGetScalarValue(formula.Id, out value))
						values.Add(Tuple.Create("Active.RTFormulas." + m_Mainframe.FormulaRecorderName + "." + formula.Name, value));
				}
			}
			foreach (Tuple<string, double> value in values)
				Perception.Common.DataMgrHelper.PoolEntryEx.AddSamples(value.Item1, times, Enumerable.Repeat(value.Item2, times.Length).ToArray());
		}
		#endregion

		public string MainFrameName { get { return m_Mainframe.Name; } }

		public bool Idle { get { return m_Mainframe.AcquisitionSystem.Groups.GroupAll.AcquisitionIdle; } }

		public RTFSources Sources { get { return m_Mainframe.RTFSources; } }

		#region event sinks
		public void Advise(_ICtrlRTFormulaDBEvents sink)
		{
			lock (m_Lock)
			{
				if (!m_Sinks.Contains(sink))
					m_Sinks.Add(sink);
			}
		}

		public void Unadvise(_ICtrlRTFormulaDBEvents sink)
		{
			lock (m_Lock)
			{
				m_Sinks.Remove(sink);
			}
		}

		private void Fire(Action<_ICtrlRTFormulaDBEvents> call)
		{
			_ICtrlRTFormulaDBEvents[] sinks;
			lock (m_Lock)
			{
				sinks = m_Sinks.ToArray();
			}
			foreach (_ICtrlRTFormulaDBEvents sink in sinks)
				call(sink);
		}
		#endregion

		#region text lines
		public CtrlRTFormulaDBResult GetAllText(out List<int> lines, out List<string> texts)
		{
			lock (m_Lock)
			{
				lines = m_TextLines.Keys.ToList();
				texts = m_TextLines.Values.ToList();
			}
			return CtrlRTFormulaDBResult.drcSuccess;
		}

		public CtrlRTFormulaDBResult SetTextLine(int line, string text)
		{
			if (line <= 0)
				return CtrlRTFormulaDBResult.INVALID_ARG;
			lock (m_Lock)
			{
				m_TextLines[line] = text ?? string.Empty;
			}
			return CtrlRTFormulaDBResult.Success;
		}

		public CtrlRTFormulaDBResult ClearTextLine(int line)
		{
			lock (m_Lock)
			{
				m_TextLines.Remove(line);
			}
			return CtrlRTFormulaDBResult.Success;
		}

		/// <summary>The stored text lines (line number, text).</summary>
		public IDictionary<int, string> TextLines
		{
			get { lock (m_Lock) { return new SortedDictionary<int, string>(m_TextLines); } }
		}
		#endregion

		#region nodes
		/// <summary>The formulas that have nodes, by formula id.</summary>
		public IList<Formula> Formulas
		{
			get { lock (m_Lock) { return m_Formulas.Values.OrderBy(f => f.Id).ToList(); } }
		}

		private Formula GetFormula(int formulaId)
		{
			Formula formula;
			if (!m_Formulas.TryGetValue(formulaId, out formula))
			{
				formula = new Formula { Id = formulaId };
				m_Formulas.Add(formulaId, formula);
			}
			return formula;
		}

		public CtrlRTFormulaDBResult ClearAll()
		{
			List<Formula> formulas;
			lock (m_Lock)
			{
				formulas = m_Formulas.Values.ToList();
				m_Formulas.Clear();
			}
			foreach (Formula formula in formulas)
				UpdateSourceEntry(formula, true);
			return CtrlRTFormulaDBResult.Success;
		}

		public CtrlRTFormulaDBResult UpdateNodes(int formulaId)
		{
			if (!Idle)
				return CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NotAllowedWhileAcquiringData;
			lock (m_Lock)
			{
				GetFormula(formulaId).Nodes.Clear();
			}
			return CtrlRTFormulaDBResult.Success;
		}

		public CtrlRTFormulaDBResult DeleteNodes(int formulaId)
		{
			Formula formula;
			lock (m_Lock)
			{
				if (!m_Formulas.TryGetValue(formulaId, out formula))
					return CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_UnknownNodeID;
				formula.Nodes.Clear();
			}
			UpdateSourceEntry(formula, false);
			return CtrlRTFormulaDBResult.Success;
		}

		private CtrlRTFormulaDBResult AddNode(int formulaId, Node node)
		{
			if (!Idle)
				return CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NotAllowedWhileAcquiringData;
			Formula formula;
			lock (m_Lock)
			{
				if (m_Formulas.Values.Any(f => f.Nodes.Any(n => n.Id == node.Id)))
					return CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_DuplicateNodeID;
				formula = GetFormula(formulaId);
				formula.Nodes.Add(node);
			}
			UpdateSourceEntry(formula, false);
			return CtrlRTFormulaDBResult.Success;
		}

		public CtrlRTFormulaDBResult RTFDBAddScalarNode(int formulaId, int nodeId, double value)
		{
			return AddNode(formulaId, new Node { Id = nodeId, Kind = NodeKind.Scalar, Value = value });
		}

		public CtrlRTFormulaDBResult RTFDBAddAliasNode(int formulaId, int nodeId, int aliasedNodeId)
		{
			return AddNode(formulaId, new Node { Id = nodeId, Kind = NodeKind.Alias, Alias = aliasedNodeId });
		}

		public CtrlRTFormulaDBResult RTFDBAddPhysicalInputNode(int formulaId, int nodeId, int recorder, int channel, int bit)
		{
			return AddNode(formulaId, new Node { Id = nodeId, Kind = NodeKind.PhysicalInput, Recorder = recorder, Channel = channel, Bit = bit });
		}

		public CtrlRTFormulaDBResult RTFDBAddFunctionNode(int formulaId, int nodeId, CtrlRTFormulaDBOperation operation, List<int> arguments)
		{
			return AddNode(formulaId, new Node { Id = nodeId, Kind = NodeKind.Function, Operation = operation, Arguments = new List<int>(arguments ?? new List<int>()) });
		}

		public CtrlRTFormulaDBResult RTFDBSetScalarNodeValue(int nodeId, double value)
		{
			lock (m_Lock)
			{
				Node node = FindNode(nodeId);
				if (node == null || node.Kind != NodeKind.Scalar)
					return CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_UnknownNodeID;
				node.Value = value;
			}
			return CtrlRTFormulaDBResult.Success;
		}

		public CtrlRTFormulaDBResult RTFDBGetFunctionNodeParameters(int nodeId, out List<RTFDBFunctionParameter> parameters)
		{
			parameters = new List<RTFDBFunctionParameter>();
			lock (m_Lock)
			{
				Node node = FindNode(nodeId);
				if (node == null || node.Kind != NodeKind.Function)
					return CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_UnknownNodeID;
				foreach (int argument in node.Arguments)
				{
					double value;
					bool scalar = TryEvaluate(argument, new HashSet<int>(), out value);
					parameters.Add(new RTFDBFunctionParameter { RequestedValue = scalar ? value : double.NaN, ActualValue = scalar ? value : double.NaN, Status = CtrlRTFormulaDBParamStatus.Ok });
				}
			}
			return CtrlRTFormulaDBResult.Success;
		}

		private Node FindNode(int nodeId)
		{
			foreach (Formula formula in m_Formulas.Values)
			{
				Node node = formula.Nodes.FirstOrDefault(n => n.Id == nodeId);
				if (node != null)
					return node;
			}
			return null;
		}
		#endregion

		#region properties
		public void SetFormulaCommonProperties(int formulaId, string name, string expression, bool storageEnabled, uint color, bool publishToFieldBus, int fieldBusIndex)
		{
			Formula formula;
			lock (m_Lock)
			{
				formula = GetFormula(formulaId);
				formula.Name = name ?? string.Empty;
				formula.Expression = expression ?? string.Empty;
				formula.StorageEnabled = storageEnabled;
			}
			UpdateSourceEntry(formula, false);
		}

		public void SetFormulaUserScalingProperties(int formulaId, string units)
		{
			lock (m_Lock)
			{
				GetFormula(formulaId).Units = units ?? string.Empty;
			}
		}

		public void SetFormulaInputRangeProperties(int formulaId, double upperValue, double lowerValue)
		{
			lock (m_Lock)
			{
				Formula formula = GetFormula(formulaId);
				formula.UpperValue = upperValue;
				formula.LowerValue = lowerValue;
			}
		}

		public void SetFormulaSourceProperties(int formulaId, string prefix, bool createMonitor)
		{
			lock (m_Lock)
			{
				Formula formula = GetFormula(formulaId);
				formula.Prefix = prefix ?? string.Empty;
				formula.CreateMonitor = createMonitor;
			}
		}

		/// <summary>A named formula with nodes is a source (by its name) whose channel is its output node.</summary>
		private void UpdateSourceEntry(Formula formula, bool removed)
		{
			string oldName;
			string newName;
			int top;
			lock (m_Lock)
			{
				oldName = formula.EntryName;
				newName = removed || formula.Top == null || string.IsNullOrEmpty(formula.Name) ? null : formula.Name;
				top = formula.Top == null ? -1 : formula.Top.Id;
				formula.EntryName = newName;
			}
			RTFSources sources = Sources;
			if (oldName != null && newName != null && !string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase) && sources[newName] == null)
			{
				RTFSourceEntry entry = sources[oldName];
				if (entry != null)
					sources.Rename(entry, newName);
			}
			else if (oldName != null && !string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase))
			{
				sources.Remove(oldName);
			}
			if (newName != null)
				sources.Set(newName, RTFSourceType.LinkedSource, 1, top);
		}
		#endregion

		#region deployment
		public CtrlRTFormulaDBResult DeployNodes()
		{
			if (!Idle)
				return CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NotAllowedWhileAcquiringData;
			List<Tuple<int, CtrlRTFormulaDBResult, CtrlRTFormulaDBResultType>> statuses = new List<Tuple<int, CtrlRTFormulaDBResult, CtrlRTFormulaDBResultType>>();
			CtrlRTFormulaDBResult overall = CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK;
			lock (m_Lock)
			{
				foreach (Formula formula in m_Formulas.Values.OrderBy(f => f.Id))
				{
					if (formula.Top == null)
						continue;
					formula.Status = CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK;
					foreach (Node node in formula.Nodes)
					{
						CtrlRTFormulaDBResult status = Check(formula, node);
						if (status != CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK)
						{
							formula.Status = status;
							if (node != formula.Top)
								statuses.Add(Tuple.Create(node.Id, status, CtrlRTFormulaDBResultType.RTFDBRESTYPE_NONE));
							break;
						}
					}
					if (formula.Status == CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK && IsCyclic(formula.Top.Id, new HashSet<int>()))
						formula.Status = CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_CyclicDependency;
					formula.ResultType = formula.Status == CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK ? GetResultType(formula.Top.Id, new HashSet<int>()) : CtrlRTFormulaDBResultType.RTFDBRESTYPE_NONE;
					if (formula.Status != CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK && overall == CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK)
						overall = formula.Status;
				}
				foreach (Formula formula in m_Formulas.Values.OrderBy(f => f.Id))
				{
					if (formula.Top != null)
						statuses.Add(Tuple.Create(formula.Top.Id, formula.Status == CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK || statuses.Any(s => s.Item1 != formula.Top.Id && formula.Nodes.Any(n => n.Id == s.Item1)) ? CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK : formula.Status, formula.ResultType));
				}
			}
			foreach (var status in statuses)
				Fire(sink => sink.RTFDBChannelDeploymentStatusChanged(status.Item1, status.Item2, 0.0, -1, 0.0, 0.0, status.Item3));
			Fire(sink => sink.RTFDBDeploymentFinished(CtrlRTFormulaDBDeploymentReason.Deploy, overall));
			return CtrlRTFormulaDBResult.Success;
		}

		public CtrlRTFormulaDBResult ResendDeploymentStatuses()
		{
			List<Formula> formulas;
			lock (m_Lock)
			{
				formulas = m_Formulas.Values.Where(f => f.Top != null).OrderBy(f => f.Id).ToList();
			}
			foreach (Formula formula in formulas)
				Fire(sink => sink.RTFDBChannelDeploymentStatusChanged(formula.Top.Id, formula.Status, 0.0, -1, 0.0, 0.0, formula.ResultType));
			CtrlRTFormulaDBResult overall = formulas.Select(f => f.Status).FirstOrDefault(s => s != CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK);
			Fire(sink => sink.RTFDBDeploymentFinished(CtrlRTFormulaDBDeploymentReason.ResendStatuses, overall));
			return CtrlRTFormulaDBResult.Success;
		}

		private CtrlRTFormulaDBResult Check(Formula formula, Node node)
		{
			switch (node.Kind)
			{
				case NodeKind.Alias:
					return FindNode(node.Alias) == null ? CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID1Undefined : CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK;
				case NodeKind.PhysicalInput:
					int channelIndex = ((node.Bit + 1) << 16) | ((node.Channel + 1) & 0xFFFF);
					List<string> names;
					Sources.GetNames("*", RTFSourceType.OutputsSource, out names);
					return names.Select(n => Sources[n]).Any(e => e != null && e.RecorderIndex == node.Recorder + 1 && e.ChannelIndex == channelIndex)
						? CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK : CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_InvalidInputChannel;
				case NodeKind.Function:
					for (int i = 0; i < node.Arguments.Count && i < 10; i++)
					{
						int argument = node.Arguments[i];
						if (argument != NoNode && !formula.Nodes.Any(n => n.Id == argument))
							return CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_NodeID1Undefined + i;
					}
					break;
			}
			return CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK;
		}

		private bool IsCyclic(int nodeId, HashSet<int> path)
		{
			Node node = FindNode(nodeId);
			if (node == null)
				return false;
			if (!path.Add(nodeId))
				return true;
			bool cyclic = node.Kind == NodeKind.Alias ? IsCyclic(node.Alias, path)
				: node.Kind == NodeKind.Function && node.Arguments.Any(a => a != NoNode && IsCyclic(a, path));
			path.Remove(nodeId);
			return cyclic;
		}

		private static bool IsArithmetic(CtrlRTFormulaDBOperation operation)
		{
			return operation >= CtrlRTFormulaDBOperation.Add && operation <= CtrlRTFormulaDBOperation.CTRL_RTFDB_FUNCTIONOP_NEGATE;
		}

		private CtrlRTFormulaDBResultType GetResultType(int nodeId, HashSet<int> path)
		{
			double value;
			if (TryEvaluate(nodeId, path, out value))
				return CtrlRTFormulaDBResultType.rtFormulaResult_ScalarResult;
			Node node = FindNode(nodeId);
			if (node != null && node.Kind == NodeKind.Function && node.Operation.ToString().IndexOf("cycle", StringComparison.OrdinalIgnoreCase) >= 0)
				return CtrlRTFormulaDBResultType.CtrlRTFormulaDBResult_PushPerAggregation;
			return CtrlRTFormulaDBResultType.CtrlRTFormulaDBResult_PushPerExecution;
		}

		/// <summary>Computes a node made only of scalars, aliases of scalars and + - * / negate; false for anything else.</summary>
		private bool TryEvaluate(int nodeId, HashSet<int> path, out double value)
		{
			value = double.NaN;
			Node node = FindNode(nodeId);
			if (node == null || !path.Add(nodeId))
				return false;
			try
			{
				switch (node.Kind)
				{
					case NodeKind.Scalar:
						value = node.Value;
						return true;
					case NodeKind.Alias:
						return TryEvaluate(node.Alias, path, out value);
					case NodeKind.Function:
						if (!IsArithmetic(node.Operation))
							return false;
						double[] arguments = new double[node.Arguments.Count];
						for (int i = 0; i < arguments.Length; i++)
						{
							if (!TryEvaluate(node.Arguments[i], path, out arguments[i]))
								return false;
						}
						switch (node.Operation)
						{
							case CtrlRTFormulaDBOperation.Add: value = arguments.Sum(); break;
							case CtrlRTFormulaDBOperation.RTFDB_OP_SUBTRACT: value = arguments[0] - arguments[1]; break;
							case CtrlRTFormulaDBOperation.RTFDB_OP_MULTIPLY: value = arguments[0] * arguments[1]; break;
							case CtrlRTFormulaDBOperation.Divide: value = arguments[0] / arguments[1]; break;
							default: value = -arguments[0]; break;
						}
						return arguments.Length > 0;
					default:
						return false;
				}
			}
			finally
			{
				path.Remove(nodeId);
			}
		}

		/// <summary>The current value of a deployed formula whose result is a scalar.</summary>
		public bool TryGetScalarValue(int formulaId, out double value)
		{
			value = double.NaN;
			lock (m_Lock)
			{
				Formula formula;
				return m_Formulas.TryGetValue(formulaId, out formula) && formula.Top != null && formula.Status == CtrlRTFormulaDBResult.RTFDBRES_DEPLOY_OK
					&& TryEvaluate(formula.Top.Id, new HashSet<int>(), out value);
			}
		}
		#endregion
	}
}
