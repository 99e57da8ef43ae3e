// Stand-in for the driver server's framework (Perception.Driver.Base): a driver's configuration monitor. The server
// polls it for mainframes (announced through NewMainframe), asks it about them, gets mainframe objects from it and
// tells it the recording state; the monitor keeps the driver's connected mainframes.
using System;
using System.Collections.Generic;
using PerceptionDriver;

namespace Perception.Driver.Base
{
	public abstract class ConfigurationMonitorBase : IDisposable
	{
		private readonly string m_strDriverID;
		private readonly IDriverThreadFactory m_ThreadFactory;
		private readonly Dictionary<string, MainFrameBase> m_ConnectedMainframes = new Dictionary<string, MainFrameBase>();
		private readonly object m_ConnectedLock = new object();
		private Recording_State m_CurrentRecordingState = Recording_State.RECORDING_STATE__STOP;

		protected ConfigurationMonitorBase(string DriverID, IDriverThreadFactory ThreadFactory)
		{
			m_strDriverID = DriverID;
			m_ThreadFactory = ThreadFactory;
		}

		/// <summary>Raised for each mainframe a poll finds: its connect arguments XML and its name.</summary>
		public event _IDrvConfigurationMonitorEvents_NewMainframeEventHandler NewMainframe;

		public string DriverID
		{
			get { return m_strDriverID; }
		}

		/// <summary>The recording state the server last set successfully.</summary>
		public Recording_State CurrentRecordingState
		{
			get { return m_CurrentRecordingState; }
		}

		protected void FireNewMainframe(string ArgumentsXML, string Name)
		{
			_IDrvConfigurationMonitorEvents_NewMainframeEventHandler handler = NewMainframe;
			if (handler != null)
			{
				handler(ArgumentsXML, Name);
			}
		}

		/// <summary>A mainframe of this driver has connected.</summary>
		public void RegisterConnected(string UniqueIdentifier, MainFrameBase Mainframe)
		{
			lock (m_ConnectedLock)
			{
				m_ConnectedMainframes[UniqueIdentifier] = Mainframe;
			}
		}

		/// <summary>A mainframe of this driver has disconnected.</summary>
		public void UnregisterConnected(string UniqueIdentifier)
		{
			lock (m_ConnectedLock)
			{
				m_ConnectedMainframes.Remove(UniqueIdentifier);
			}
		}

		/// <summary>
		/// The server changes the recording state: the driver's pre hook, then every connected mainframe's recorders,
		/// then the driver's post hook (still seeing the old state); the new state holds once all succeeded.
		/// </summary>
		public bool UpdateRecordingState(Recording_State newState)
		{
			if (!UpdateRecordingStateInternalPreMainframes(newState))
			{
				return false;
			}

			List<MainFrameBase> mainframes;
			lock (m_ConnectedLock)
			{
				mainframes = new List<MainFrameBase>(m_ConnectedMainframes.Values);
			}

			foreach (MainFrameBase mainframe in mainframes)
			{
				mainframe.UpdateRecordingState(newState);
			}

			if (!UpdateRecordingStateInternalPostMainframes(newState))
			{
				return false;
			}

			m_CurrentRecordingState = newState;
			return true;
		}

		/// <summary>Called by the server before it collects the data blocks of a data interval.</summary>
		public virtual void PrepareData()
		{
		}

		public abstract void GetMainframeInformation(string argumentsXML, out string ipAddress);
		public abstract bool CompatibleVersions(string NameOrAddress);
		public abstract void EnabledOfflineMode();
		public abstract void PollForMainframes();
		public abstract void Reboot(string NameOrAddress, string Password);
		public abstract void RequestConnectionStatus(string NameOrAddress, out string UserName, out string WorkstationName, out bool IsConnected);
		public abstract void RequestCurrentVersion(out int nMajorVersion, out int nMinorVersion, out int nBuidNumber);
		public abstract void RequestFirmwareVersion(string NameOrAddress, out int nMajorVersion, out int nMinorVersion, out int nBuidNumber);
		public abstract string RequestMainFrameInfo(string NameOrAddress, int NestingDepth);
		public abstract void RequestMainframeType(string NameOrAddress, out string Type);
		public abstract void GetCommunicationPort(string NameOrAddress, out int Port);
		public abstract void GetMainframe(string argumentsXML, out IDrvCtrlMainFrame mainframe);
		public abstract ConnectionProtocolType ConnectionProtocol { get; set; }
		public abstract bool ConnectionInfoSupported { get; }
		public abstract void GetConnectionInfo(System.Windows.Forms.IWin32Window Parent, ref string ArgumentsXML, out bool Canceled);

		protected abstract PlazaNetworkConfigResult ConfigureNetworkInternal(string UniqueIdentifier, PlazaNetworkIDMethod AddressingMethode, string Address, string SubnetMask);
		protected abstract PlazaNetworkIDMethod[] GetSupportedNetworkAddressResolveMethods(string UniqueIdentifier);
		protected abstract bool UpdateRecordingStateInternalPreMainframes(Recording_State newState);
		protected abstract bool UpdateRecordingStateInternalPostMainframes(Recording_State newState);
		protected abstract void EndMainframeIndentificationInternal(string UniqueIdentifier);
		protected abstract void StartMainframeIndentificationInternal(string UniqueIdentifier);
		protected abstract PlazaIdentificationMethod CanIdentifyHardwareInternal();
		protected abstract void GetConnectionStatusInternal(string Identifier, out PlazaCommunicationStatus Status);

		#region IDisposable
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}
}
