/*
 * Implements IMacResolver by sending an ARP request through the Windows IP helper for an IPv4
 * address. The reply bytes are formatted as lowercase two-digit hex joined by colons. Input that
 * does not parse, or a failed request, yields the fixed text "- - -".
 */
using System;
using System.Net;

namespace Seldavik.Custom.Privalix.Helpers
{
    class MAC_Address : IMacResolver
    {

        const string _strError = "- - -";

        private static string resolveAddressSendARP(string lookupAddress)
        {
            IPAddress ipAdr;

            if (!(IPAddress.TryParse(lookupAddress, out ipAdr)) || ipAdr == null)
                return _strError;

            // Reinterprets the first four address bytes, kept in network order, as a uint; an IPv6
            // address would give 16 bytes, of which only these four are read.
            uint ldest = BitConverter.ToUInt32(ipAdr.GetAddressBytes(), 0);
            uint lsrc = 0;
            Byte[] address = new Byte[6];
            int len = address.Length;
            int ret;
            // len goes in as the buffer size 6 and comes back as the number of bytes filled, and a
            // nonzero return means failure.
            ret = NativeMethods.SendARP(ldest, lsrc, address, ref len);
            if (ret != 0)
                return _strError;

            string[] str = new string[len];


            for (int i = 0; i < len; i++)
            {
                str[i] = address[i].ToString("x2");
            }
            return string.Join(":", str);
        }

        public string GetMacAddress(string IPAddress)
        {
            return resolveAddressSendARP(IPAddress);
        }
    }
}
