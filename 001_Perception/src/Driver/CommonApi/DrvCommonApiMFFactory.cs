using System;
using Perception.Driver.CommonApi.HWNodes.Mainframe;
using Perception.Win32;
using PerceptionDriver;
using APIWrapper = Perception.CommonApi.APIWrapper;

namespace Perception.Driver.CommonApi
{
    public class DrvCommonApiMFFactory : IDrvCommonApiMFFactory
    {
        private const string MODULE_TYPE_PRIVALIX_GW = "PrivalixGW";

        private const int MAINFRAME_TYPE_SECURITY_INDEX_PRIVALIX = 0;

        //  Security Keys become available after a key exchange with this driver.
        //  Bit values correspond to misqsecurivity.h values
        //  Any other value than 0 indicates that a soft security check is required at enumeration time
        //  if additional security keys have not yet been exchanged the recording will go on hold first.
        //  This happens at measurement start so make sure all are supported by the security key scheme.
        private static int[] s_SecurityKeyBits = new int[] {
            0x01000000,
        };

        private static string[] s_SupportedTypes = new string[] {
            MODULE_TYPE_PRIVALIX_GW, 
        };

        public DrvCommonApiMFFactory()
        {
            percLib32.PERC_ASSERT_ERROR(s_SupportedTypes.Length == s_SecurityKeyBits.Length, "Not every supported mainframe type in the common API driver has a security bit assigned to it. This may cause a crash. Make sure to add a bit for the hardware, use value 0 if no additional security check is required.");
        }

        public DrvScannedMF Create(APIWrapper.Interfaces.IDevice device)
        {
            DrvScannedMF scannedMF;
            if (device.ModuleType == MODULE_TYPE_PRIVALIX_GW)
            {
                scannedMF = new DrvScannedMF_Privalix(device);
            }
            else
            {
                scannedMF = new DrvScannedMF_Generic(device);
            }

            return scannedMF;
        }

        public IDrvCtrlMainFrame CreateMainframe(string ArgumentsXML, Perception.Driver.Base.ConfigurationMonitorBase cfgMonitor, DrvScannedMF scannedMf)
        {
            IDrvCtrlMainFrame retVal = null;
            if (scannedMf.ModuleType == MODULE_TYPE_PRIVALIX_GW && IsTypeValidWithKey(MAINFRAME_TYPE_SECURITY_INDEX_PRIVALIX))
            {
                retVal = new DrvMainframe_Privalix(cfgMonitor, scannedMf);
            }

            return retVal;
        }


        public bool IsSupportedType(string moduleType)
        {
            for(int i = 0; i < s_SupportedTypes.Length; ++i)
            {
                if(moduleType == s_SupportedTypes[i] && IsTypeValidWithKey(i))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsTypeValidWithKey(int SecurityKeyBitIndex)
        {
            if (s_SecurityKeyBits[SecurityKeyBitIndex] == 0)
            {
                return true;
            }

            if (!SecurityKeyHelper.Instance.OptionAllowed(s_SecurityKeyBits[SecurityKeyBitIndex]))
            {
                percLib32.PERC_LOG(String.Format("Detected a mainframe of type '{0}' which is currently not a supported option", s_SupportedTypes[SecurityKeyBitIndex]), percLib32.PercLogCategory.USER);
                return false;
            }
            return true;
        }
    }
}
