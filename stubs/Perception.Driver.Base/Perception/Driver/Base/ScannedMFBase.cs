// Stand-in for the driver server's framework (Perception.Driver.Base): a mainframe found by a driver's scan, with what
// the server asks of it (identity, network settings, its XML descriptions, connect/disconnect).
namespace Perception.Driver.Base
{
	public abstract class ScannedMFBase
	{
		private bool m_bConnected;

		public abstract string ModuleType { get; }
		public abstract string Name { get; }
		public abstract string IPAddress { get; }
		public abstract int IPPort { get; }
		public abstract string SubNetMask { get; }
		public abstract string GatewayIPAddress { get; }
		public abstract bool UsesDHCP { get; }
		public abstract string SerialNumber { get; }
		public abstract string MACaddress { get; }
		public abstract string FirmwareVersion { get; }
		public abstract int NumberOfRecorders { get; }
		public abstract bool IsConnectable { get; }
		public abstract bool IsConnectedStatus { get; }

		/// <summary>The arguments the server connects the mainframe with.</summary>
		public abstract string GetConnectionXML(string driverID);

		/// <summary>The mainframe's description for the server.</summary>
		public abstract string GetMainframeXML();

		public abstract bool Connect();
		public abstract void Disconnect();
		public abstract bool Reboot(bool bCold);
		public abstract bool ChangeNetworkSettings(bool bUseDHCP, string newIPAddress, string newSubnetMask);
		public abstract void StartIdentification();
		public abstract void EndIdentification();

		/// <summary>Whether this scanned mainframe was connected by this driver.</summary>
		public bool IsConnected
		{
			get { return m_bConnected; }
		}

		protected void SetConnected(bool bConnected)
		{
			m_bConnected = bConnected;
		}

		/// <summary>How the mainframe gets its address, as the mainframe XML names it.</summary>
		protected static string ConvertAddressResolveMethod(bool bUsesDHCP)
		{
			return bUsesDHCP ? "DHCP" : "Static";
		}
	}
}
