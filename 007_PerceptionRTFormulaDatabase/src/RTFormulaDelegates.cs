using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;

namespace Perception.RTFormulaDatabase
{
	/// <summary>
	/// Raised when a deployment has finished
	/// </summary>
	public delegate void RTDeploymentFinishedEvent(RTFormulas sender, CtrlRTFormulaDBDeploymentReason reason, CtrlRTFormulaDBResult status);

	/// <summary>
	/// Raised when the error status of a line changes
	/// </summary>
	public delegate void RTErrorStatusChangedEvent(int LineNumber, ErrorInfos errorInfos);

	/// <summary>
	/// Raised when a formula changes
	/// </summary>
	public delegate void RTFormulaChangedEvent(RTFormula Sender);

	/// <summary>
	/// Raised when a formula channel is cyclic
	/// </summary>
	public delegate void RTFormulaChannelIsCyclicEvent(RTFormula Sender);

	/// <summary>
	/// Raised when a formula channel is not cyclic
	/// </summary>
	public delegate void RTFormulaChannelIsNotCyclicEvent(RTFormula Sender);

	/// <summary>
	/// Raised on deployment of the formulas
	/// </summary>
	public delegate void RTFormulaDeploymentEvent(RTFormulas sender, CtrlRTFormulaDBDeploymentReason reason, CtrlRTFormulaDBResult status);

	/// <summary>
	/// Raised for a mainframe
	/// </summary>
	public delegate void RTFormulaMainFrameEvent(CtrlMainFrame mainframe);

	/// <summary>
	/// Raised when lines change
	/// </summary>
	public delegate void RTLinesChangedEvent(int StartLine, int EndLine);

	/// <summary>
	/// Raised when the sources change
	/// </summary>
	public delegate void SourceChangedDelegate();
}
