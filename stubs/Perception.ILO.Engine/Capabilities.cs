// Stand-in for the engine's capability description of a setting.
namespace Perception.ILO.Engine
{
	public struct Capabilities
	{
		public CtrlSettingUsage SettingUsage;
		public CtrlSettingType SettingsType;
		public CtrlEntryType EntryType;
		public double LowerBound;
		public double UpperBound;
		public double StepSize;
		public int[] ValueListItems;
		public CtrlEntryEnabled[] ValueListItemsEnabled;

		public static Capabilities NotSupported
		{
			get { return new Capabilities(); }
		}
	}
}
