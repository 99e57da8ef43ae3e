// Stand-in for the driver server's framework (Perception.Driver.Base): the capabilities of one integer setting (range,
// step, value list), as a driver hands them to the server.
namespace Perception.Driver.Base
{
	public class Capabilities
	{
		private readonly PerceptionDriver.PlazaSettingType m_Type;
		private readonly PerceptionDriver.PlazaSettingUsage m_Usage;
		private readonly int m_iLower;
		private readonly int m_iUpper;
		private readonly int m_iStepSize;
		private readonly PerceptionDriver.PlazaEntryType m_EntryType;
		private readonly int[] m_iValueList;
		private readonly PerceptionDriver.PlazaEntryEnabled[] m_iValueUsageList;

		public Capabilities(PerceptionDriver.PlazaSettingType Type, PerceptionDriver.PlazaSettingUsage Usage, int iLower, int iUpper, int iStepSize, PerceptionDriver.PlazaEntryType EntryType, int[] iValueList, PerceptionDriver.PlazaEntryEnabled[] iValueUsageList)
		{
			m_Type = Type;
			m_Usage = Usage;
			m_iLower = iLower;
			m_iUpper = iUpper;
			m_iStepSize = iStepSize;
			m_EntryType = EntryType;
			m_iValueList = iValueList;
			m_iValueUsageList = iValueUsageList;
		}

		public void GetCapabilities(out PerceptionDriver.PlazaSettingType Type, out PerceptionDriver.PlazaSettingUsage Usage, out int iLower, out int iUpper, out int iStepSize, out PerceptionDriver.PlazaEntryType EntryType, out int[] iValueList, out PerceptionDriver.PlazaEntryEnabled[] iValueUsageList)
		{
			Type = m_Type;
			Usage = m_Usage;
			iLower = m_iLower;
			iUpper = m_iUpper;
			iStepSize = m_iStepSize;
			EntryType = m_EntryType;
			iValueList = m_iValueList;
			iValueUsageList = m_iValueUsageList;
		}
	}
}
