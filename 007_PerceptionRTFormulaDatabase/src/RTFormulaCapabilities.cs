/*
 * Names the properties of a real-time formula by integer code. Values 0 through 10 are contiguous,
 * while SyncStorageLoad and ResourceUsage take 98 and 99, so the values are not a dense index.
 */
namespace Perception.RTFormulaDatabase
{
	/// <summary>
	/// Capabilities of a real-time formula
	/// </summary>
	public enum RTFormulaCapabilities
	{
		RTFormulaCapabilities_Name = 0,
		RTFormulaCapabilities_Expression = 1,
		RTFormulaCapabilities_Units = 2,
		RTFormulaCapabilities_PublishOnFieldBus = 3,
		RTFormulaCapabilities_PrimaryColor = 4,
		RTFormulaCapabilities_StorageEnabled = 5,
		RTFormulaCapabilities_UpperValue = 6,
		RTFormulaCapabilities_LowerValue = 7,
		RTFormulaCapabilities_FieldBusIndex = 8,
		RTFormulaCapabilities_LatencyPenalty = 9,
		RTFormulaCapabilities_FormulaResultType = 10,
		RTFormulaCapabilities_SyncStorageLoad = 98,
		RTFormulaCapabilities_ResourceUsage = 99,
	}
}
