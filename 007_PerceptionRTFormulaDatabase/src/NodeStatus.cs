using Perception.ILO.Engine;

namespace Perception.RTFormulaDatabase
{
	/// <summary>
	/// Status of a formula node in the engine
	/// </summary>
	internal struct NodeStatus
	{
		public CtrlRTFormulaDBResult Status;
		public double LatencyPenalty;
		public int DeploymentLocation;
		public double CPULoad;
		public double SyncStorageLoad;
		public CtrlRTFormulaDBResultType ResultType;
	}
}
