// Stand-in for the engine's interface to a mainframe's real-time formula database.
using System.Collections.Generic;

namespace Perception.ILO.Engine
{
	/// <summary>A parameter of a deployed function node as the mainframe uses it.</summary>
	public class RTFDBFunctionParameter
	{
		public double RequestedValue { get; set; }
		public double ActualValue { get; set; }
		public CtrlRTFormulaDBParamStatus Status { get; set; }
	}

	public interface IRTFormulaDBWrapper
	{
		string MainFrameName { get; }
		bool Idle { get; }

		CtrlRTFormulaDBResult ClearAll();
		CtrlRTFormulaDBResult ResendDeploymentStatuses();
		CtrlRTFormulaDBResult GetAllText(out List<int> lines, out List<string> texts);
		CtrlRTFormulaDBResult SetTextLine(int line, string text);
		CtrlRTFormulaDBResult ClearTextLine(int line);

		CtrlRTFormulaDBResult UpdateNodes(int formulaId);
		CtrlRTFormulaDBResult DeleteNodes(int formulaId);
		CtrlRTFormulaDBResult DeployNodes();
		CtrlRTFormulaDBResult RTFDBAddScalarNode(int formulaId, int nodeId, double value);
		CtrlRTFormulaDBResult RTFDBAddAliasNode(int formulaId, int nodeId, int aliasedNodeId);
		CtrlRTFormulaDBResult RTFDBAddPhysicalInputNode(int formulaId, int nodeId, int recorder, int channel, int bit);
		CtrlRTFormulaDBResult RTFDBAddFunctionNode(int formulaId, int nodeId, CtrlRTFormulaDBOperation operation, List<int> arguments);
		CtrlRTFormulaDBResult RTFDBSetScalarNodeValue(int nodeId, double value);
		CtrlRTFormulaDBResult RTFDBGetFunctionNodeParameters(int nodeId, out List<RTFDBFunctionParameter> parameters);

		void SetFormulaCommonProperties(int formulaId, string name, string expression, bool storageEnabled, uint color, bool publishToFieldBus, int fieldBusIndex);
		void SetFormulaUserScalingProperties(int formulaId, string units);
		void SetFormulaInputRangeProperties(int formulaId, double upperValue, double lowerValue);
		void SetFormulaSourceProperties(int formulaId, string prefix, bool createMonitor);
	}
}
