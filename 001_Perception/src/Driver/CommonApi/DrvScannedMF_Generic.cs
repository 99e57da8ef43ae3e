/*
 * Fallback scanned-mainframe variant the factory creates for any non-gateway module type; it
 * reports zero recorders.
 */
using APIWrapper = Perception.CommonApi.APIWrapper;

namespace Perception.Driver.CommonApi
{
    public class DrvScannedMF_Generic : DrvScannedMF
    {
        public DrvScannedMF_Generic(APIWrapper.Interfaces.IDevice device) 
            : base(device)
        {
        }

        protected override int GetNumberOfRecorders()
        {
            return 0;
        }
    }
}
