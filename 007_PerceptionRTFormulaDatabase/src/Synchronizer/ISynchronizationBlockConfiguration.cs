namespace Perception.RTFormulaDatabase.Synchronizer
{
	/// <summary>
	/// What a synchronization block synchronizes: made by SynchronizationBlock.Disabled or Dynamic and
	/// given to Configure.
	/// </summary>
	public interface ISynchronizationBlockConfiguration
	{
	}
}
