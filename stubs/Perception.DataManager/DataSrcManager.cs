// Stand-in for the data manager's enumerations of pool entries.
namespace Perception.Common.DataMgrHelper
{
	public static class DataSrcManager
	{
		public enum PoolEntryType
		{
			Undefined,
			Data,
		}

		[System.Flags]
		public enum DataSourceInformationMaskItem
		{
			None = 0,
			Unit = 1,
			Range = 2,
		}
	}
}
