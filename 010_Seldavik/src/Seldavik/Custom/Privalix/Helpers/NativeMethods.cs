/*
 * Declares the Windows IP helper SendARP call, which MAC_Address uses to resolve a hardware
 * address.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Seldavik.Custom.Privalix.Helpers
{
    [ExcludeFromCodeCoverage]
    internal abstract class NativeMethods
    {
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        internal static extern int SendARP(uint DestIP, uint SrcIP, byte[] pMacAddr, ref int PhyAddrLen);
    }

}
