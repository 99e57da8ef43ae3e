// Stand-in for the driver server's framework (Perception.Driver.Base): a channel's common settings, each a value with
// its conflict state, filled in by the driver.
namespace Perception.Driver.Base
{
	public class ChannelSetting<T>
	{
		public T Value;
		public int Conflict;
	}

	public class CommonChannelSettingsBlock
	{
		public readonly ChannelSetting<PerceptionDriver.PlazaScMode> Mode = new ChannelSetting<PerceptionDriver.PlazaScMode>();
		public readonly ChannelSetting<bool> Enabled = new ChannelSetting<bool>();
		public readonly ChannelSetting<bool> SamplingEnabled = new ChannelSetting<bool>();
		public readonly ChannelSetting<string> Name = new ChannelSetting<string>();
		public readonly ChannelSetting<int> SignalConditionerType = new ChannelSetting<int>();
	}
}
