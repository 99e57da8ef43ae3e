/*
 * Scanned-mainframe variant the factory creates for gateway devices; it reports exactly one
 * recorder.
 */
using APIWrapper = Perception.CommonApi.APIWrapper;

namespace Perception.Driver.CommonApi
{
    public class DrvScannedMF_Privalix : DrvScannedMF
    {
        public DrvScannedMF_Privalix(APIWrapper.Interfaces.IDevice device) 
            : base(device)
        {
        }

        protected override int GetNumberOfRecorders()
        {
            return 1;
        }
    }
}
