// Stand-in for the engine's event interface of the real-time formula database (the sink a sheet implements).
namespace Perception.ILO.Interops.Engine
{
	using Perception.ILO.Engine;

	public interface _ICtrlRTFormulaDBEvents
	{
		void TextLinesCleared();
		void TextLineCleared(int lineNr);
		void TextLineChanged(int lineNr, string text);
		void TextLinesChanged();
		void RTFDBChannelDeploymentStatusChanged(int nodeId, CtrlRTFormulaDBResult status, double latencyPenalty, int deploymentLocation, double cpuLoad, double syncStorageLoad, CtrlRTFormulaDBResultType resultType);
		void RTFDBDeploymentFinished(CtrlRTFormulaDBDeploymentReason reason, CtrlRTFormulaDBResult status);
		void RTFDBFunctionParametersChanged(int nodeId);
	}
}
