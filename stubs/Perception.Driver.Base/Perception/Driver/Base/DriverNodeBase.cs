// Stand-in for the driver server's framework (Perception.Driver.Base): what mainframes, recorders and channels share:
// the answer for a setting a node does not support.
using PerceptionDriver;

namespace Perception.Driver.Base
{
	public abstract class DriverNodeBase
	{
		protected void GetUnsupportedIntegerCapabilities(out PlazaSettingUsage Usage, out int iLower, out int iUpper, out int iStepSize, out int[] iValueList, out PlazaEntryEnabled[] iValueUsageList)
		{
			Usage = PlazaSettingUsage.plaSettingNotUsed;
			iLower = 0;
			iUpper = 0;
			iStepSize = 1;
			iValueList = null;
			iValueUsageList = null;
		}

		protected void GetUnsupportedDoubleCapabilities(out PlazaSettingUsage Usage, out double dLower, out double dUpper, out double dStepSize, out double[] dValueList, out PlazaEntryEnabled[] dValueUsageList)
		{
			Usage = PlazaSettingUsage.plaSettingNotUsed;
			dLower = 0.0;
			dUpper = 0.0;
			dStepSize = 1.0;
			dValueList = null;
			dValueUsageList = null;
		}

		protected void GetUnsupportedStringCapabilities(out PlazaSettingUsage Usage, out int iLower, out int iUpper, out string[] strValueList, out PlazaEntryEnabled[] strValueUsageList)
		{
			Usage = PlazaSettingUsage.plaSettingNotUsed;
			iLower = 0;
			iUpper = 0;
			strValueList = null;
			strValueUsageList = null;
		}

		protected void GetUnsupportedBooleanCapabilities(out PlazaSettingUsage Usage, out bool[] bValueList, out PlazaEntryEnabled[] bValueUsageList)
		{
			Usage = PlazaSettingUsage.plaSettingNotUsed;
			bValueList = null;
			bValueUsageList = null;
		}
	}
}
