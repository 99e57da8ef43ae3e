using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.NetworkInformation;


namespace Seldavik.Custom.Privalix.Helpers
{
  /// <summary>
  /// This interface provides the functionality to resolve the mac addresses. Is used to support oly signalserver even when it is
  /// not the same subnet then the deasired device
  /// </summary>
  public interface IMacResolver
  {
    /// <summary>
    /// Gets the mac address for a given ip address
    /// </summary>
    /// <param name="IPAddress">Ip Address</param>
    /// <returns></returns>
    string GetMacAddress(string IPAddress);
  }
}
