// Stand-in for the driver server's framework (Perception.Driver.Base): a connected mainframe. The server connects it
// (the driver builds its recorders in ConnectInternal), reaches its recorders counted from 1, passes on recording state
// changes to them, and disconnects it (which drops the recorders again).
using System.Collections.Generic;
using PerceptionDriver;

namespace Perception.Driver.Base
{
	public abstract class MainFrameBase : DriverNodeBase, IDrvCtrlMainFrame
	{
		protected ConfigurationMonitorBase m_ConfigMonitor;
		protected List<RecorderBase> m_Recorders = new List<RecorderBase>();

		protected MainFrameBase(ConfigurationMonitorBase monBase)
		{
			m_ConfigMonitor = monBase;
		}

		public bool Connect(PlazaConnectionType Type, string Parameters, string UserName, string WorkstationName, string Password)
		{
			return ConnectInternal(Type, Parameters, UserName, WorkstationName, Password);
		}

		public bool Disconnect()
		{
			bool bResult = DisconnectInternal();
			m_Recorders.Clear();
			return bResult;
		}

		public int NumRecorders
		{
			get { return m_Recorders.Count; }
		}

		/// <summary>The recorder at <paramref name="Index"/>, counted from 1; null if there is none.</summary>
		public IDrvCtrlRecorder get_Recorder(int Index)
		{
			if (Index < 1 || Index > m_Recorders.Count)
			{
				return null;
			}
			return m_Recorders[Index - 1];
		}

		internal void UpdateRecordingState(Recording_State newState)
		{
			foreach (RecorderBase recorder in m_Recorders)
			{
				recorder.UpdateRecordingState(newState);
			}
		}

		public abstract void GetCommunicationAddress(out string bstrAddress);

		/// <summary>Network speed, load and throughput in bit/s; a mainframe that doesn't measure them reports 0.</summary>
		public virtual void GetNetworkLoad(out long pNetSpeed, out long pNetLoad, out long pThroughput)
		{
			pNetSpeed = 0;
			pNetLoad = 0;
			pThroughput = 0;
		}

		protected abstract ManagedMainframeType MainframeType { get; }
		protected abstract bool ConnectInternal(PlazaConnectionType Type, string Parameters, string UserName, string WorkstationName, string Password);
		protected abstract bool DisconnectInternal();
		protected abstract void PollInternal();
		protected abstract string GetIdentifier();

		protected abstract void ReadPTPSettings(ref bool SlaveOnly, ref int SlaveOnlyStatus, ref int Domain, ref int DomainStatus, ref int Accuracy, ref int AccuracyStatus, ref int SyncInterval, ref int SyncIntervalStatus, ref bool IPV6, ref int IPV6Status, ref PlazaPtpRole ptpRole, ref int ptpRoleStatus, ref string MacAddress, ref int MacAddressStatus, ref PlazaPtpMethod ptpMethod, ref int ptpMethodStatus, ref bool AccurateClockRequired, ref int AccurateClockRequiredStatus, ref int MasterClockClass, ref int MasterClockClassStatus, ref PlazaPtpAccurateClockStatus AccurateClockStatus, ref int AccurateClockStatusStatus);
		protected abstract void ReadBatteryPowerSettings(ref bool AutoPowerEnabled, ref int AutoPowerEnabledConflict, ref bool AutoChargeEnabled, ref int AutoChargeEnabledConflict);
		protected abstract void ReadCommonSettings(ref string Name, ref int NameConflict, ref int Year, ref int YearConflict, ref int Day, ref int DayConflict, ref double Time, ref int TimeConflict, ref string Password, ref int PasswordConflict);
		protected abstract void ReadExtClockSettings(PlazaExtClockSelect ClockSelect, ref string UnitsName, ref int UnitsNameConflict, ref double UnitsScaling, ref int UnitsScalingConflict, ref double ClockScaling, ref int ClockScalingConflict, ref double ClockOffset, ref int ClockOffsetConflict);
		protected abstract void ReadInfoSettings(ref string PhysicalName, ref int PhysicalNameConflict, ref string SerialNumber, ref int SerialNumberConflict, ref string Type, ref int TypeConflict, ref string SoftwareVersion, ref int SoftwareVersionConflict);
		protected abstract void ReadTriggerIoSettings(ref PlazaExternalTriggerInMode ExtTrigInMode, ref int ExtrTrigInModeConflict, ref PlazaExternalTriggerOutMode ExtTrigOutMode, ref int ExtTrigOutModeConflict, ref PlazaAlarmOutMode AlarmMode, ref int AlarmModeConflict, ref PlazaExternalQualifierInMode QualInMode, ref int QualInModeConflict, ref PlazaTriggerBusUsage TriggerBus3Usage, ref int TriggerBus3UsageConflict, ref double TriggerDelay, ref int TriggerDelayConflict);
		protected abstract void ReadTopDeadCenterSettings(ref bool Enable, ref int EnableConflict, ref int PulseSelect, ref int PulseSelectConflict, ref bool UseQualifier, ref int UseQualifierConflict);
		protected abstract void ReadDiskSettings(ref PlazaDiskLocation DiskLocation, ref int DiskLocationConflict, ref PlazaDiskUsage DiskUsage, ref int DiskUsageConflict, ref string RecordingBaseName, ref int RecordingBaseNameConflict, ref int RecordingIndex, ref int RecordingIndexConflict, ref PlazaLocalDiskStatus eDiskStatus1, ref int DiskStatus1Conflict, ref PlazaLocalDiskStatus eDiskStatus2, ref int DiskStatus2Conflict, ref double dTotalLocalDiskSize1, ref int TotalLocalDiskSize1Conflict, ref double dTotalLocalDiskSize2, ref int TotalLocalDiskSize2Conflict);
		protected abstract void ReadMasterTmbSettings(ref PlazaMasterTmbMode Mode, ref int ModeConflict, ref PlazaMasterTmbSyncSource SyncSource, ref int SyncSourceConflict, ref PlazaMasterTmbSyncStatus SyncStatus, ref int SyncStatusConflict, ref PlazaMasterSlaveMode MasterSlaveMode, ref int MasterSlaveModeConflict);
		protected abstract void ReadNetworkSettings(ref string NetworkName, ref int NetworkNameConflict, ref bool UseDHCP, ref int UseDHCPConflict, ref string IpAddress, ref int IpAddressConflict, ref string IpMask, ref int IpMaskConflict, ref string DefaultGateway, ref int DefaultGatewayConflict, ref string MacAddress, ref int MacAddressConflict);

		protected abstract void GetIntegerCapabilities(Mainframe_IntCaps caps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out int iStepSize, out int[] iValueList, out PlazaEntryEnabled[] iValueUsageList);
		protected abstract void GetDoubleCapabilities(Mainframe_DoubleCaps dblCaps, out PlazaSettingUsage Usage, out double dLower, out double dUpper, out double dStepSize, out double[] dValueList, out PlazaEntryEnabled[] dValueUsageList);
		protected abstract void GetStringCapabilities(Mainframe_StringCaps strCaps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out string[] strValueList, out PlazaEntryEnabled[] strValueUsageList);
		protected abstract void GetBooleanCapabilities(Mainframe_BooleanCaps boolCaps, out PlazaSettingUsage Usage, out bool[] bValueList, out PlazaEntryEnabled[] bValueUsageList);
	}
}
