/*
 * Stand-in for SendARP of the Windows IP helper library (iphlpapi.dll): answers from this machine's neighbour table,
 * /proc/net/arp, and reports ERROR_BAD_NET_NAME, as SendARP does, for an address the table holds no complete entry for.
 */
#include <arpa/inet.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define NO_ERROR 0
#define ERROR_BAD_NET_NAME 67
#define ERROR_INVALID_PARAMETER 87
#define ATF_COM 0x02

/* DestIP is the IPv4 address in network byte order; the MAC address goes to pMacAddr, its length to *PhyAddrLen. */
int32_t SendARP(uint32_t DestIP, uint32_t SrcIP, uint8_t *pMacAddr, int32_t *PhyAddrLen)
{
	char line[256], ip[64], mac[64];
	unsigned int type, flags, bytes[6];
	struct in_addr address;
	int32_t result = ERROR_BAD_NET_NAME;
	(void)SrcIP;
	if (!pMacAddr || !PhyAddrLen || *PhyAddrLen < 6)
		return ERROR_INVALID_PARAMETER;
	FILE *table = fopen("/proc/net/arp", "r");
	if (!table)
		return ERROR_BAD_NET_NAME;
	while (result != NO_ERROR && fgets(line, sizeof line, table))
	{
		if (sscanf(line, "%63s %x %x %63s", ip, &type, &flags, mac) == 4 && inet_pton(AF_INET, ip, &address) == 1
			&& address.s_addr == DestIP && (flags & ATF_COM)
			&& sscanf(mac, "%x:%x:%x:%x:%x:%x", &bytes[0], &bytes[1], &bytes[2], &bytes[3], &bytes[4], &bytes[5]) == 6)
		{
			for (int i = 0; i < 6; i++)
				pMacAddr[i] = (uint8_t)bytes[i];
			*PhyAddrLen = 6;
			result = NO_ERROR;
		}
	}
	fclose(table);
	return result;
}
