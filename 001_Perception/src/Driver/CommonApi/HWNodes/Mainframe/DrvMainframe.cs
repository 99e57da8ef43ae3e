/*
 * Adapts a scanned network device, held as a DrvScannedMF, to the MainFrameBase contract.
 * Identity, network and info queries are answered from the scanned record, while most other
 * setting reads return fixed values, each flagged Setting_Normal. ConnectInternal asks the scanned
 * record to connect, lets the subclass say how many recorders exist and build each one into the
 * shared m_Recorders list, then totals their channels against a limit chosen by process bitness
 * before registering the mainframe with the configuration monitor under its UUID.
 * DisconnectInternal undoes the device connection and the registration, and every capability query
 * reports the setting as unsupported.
 */
using System;
using System.Runtime.InteropServices;
using Perception.Win32;
using Perception.Common;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Driver.Base;
using Perception.Driver.CommonApi.HWNodes.Recorder;

using PerceptionDriver;

namespace Perception.Driver.CommonApi.HWNodes.Mainframe
{
	/// <summary>
	/// Subclasses supply only the recorder count and the recorder factory; connection, channel
	/// limiting and all setting reads are shared here.
	/// </summary>
	public abstract class DrvMainframe : MainFrameBase
	{
		#region Fields
		/// <summary>
		/// Scanned device record this mainframe wraps: the source of name, addresses, serial
		/// number, firmware version and connectors, and the object that performs the device connect
		/// and disconnect. Set once in the constructor and never replaced.
		/// </summary>
		private DrvScannedMF m_DrvScannedMF;

		// Maximum number of supported channels
		private const int MAX_CHANNELS_32 = 400;
		/// <summary>
		/// MAX_CHANNELS_32 applies when IntPtr.Size is 4 and this one when it is 8; the check is
		/// skipped when CommandLineArgumentParser.IgnoreChannelLimit is set.
		/// </summary>
		private const int MAX_CHANNELS_64 = 900;
		#endregion

		#region Abstract Members
		/// <summary>
		/// Called once per ConnectInternal, after the device connect succeeds; a value of zero or
		/// less creates no recorders.
		/// </summary>
		protected abstract int GetNumberOfRecorders();
		/// <summary>
		/// Called with indexes 0 up to GetNumberOfRecorders() minus one, in order; each result is
		/// appended to m_Recorders.
		/// </summary>
		protected abstract DrvRecorder CreateRecorder(DrvMainframe mainframe,int index);
		#endregion

		#region Ctor
		/// <summary>
		/// The scanned record is only stored here; no connection is attempted until ConnectInternal
		/// runs.
		/// </summary>
		public DrvMainframe(ConfigurationMonitorBase monBase,DrvScannedMF scannedMf) : base(monBase)
		{
			m_DrvScannedMF = scannedMf;
		}
		#endregion

		#region Public Members
		/// <summary>
		/// Same scanned IP address that ReadNetworkSettings reports and GetIdentifier prints.
		/// </summary>
		public override void GetCommunicationAddress(out string bstrAddress)
		{
			bstrAddress = m_DrvScannedMF.IPAddress;
		}

		/// <summary>
		/// Key under which ConnectInternal registers and DisconnectInternal unregisters this
		/// mainframe with the configuration monitor.
		/// </summary>
		public string UUID
		{
			get
			{
				return m_DrvScannedMF.UUID;
			}
		}

		public string ModuleType
		{
			get
			{
				return m_DrvScannedMF.ModuleType;
			}
		}

		public string FirmwareVersion
		{
			get
			{
				return m_DrvScannedMF.FirmwareVersion;
			}
		}

		public int ConnectorCount
		{
			get
			{
				return m_DrvScannedMF.ConnectorCount;
			}
		}

		/// <summary>
		/// The index is forwarded unchecked to the scanned record.
		/// </summary>
		public IConnector GetConnector(int index)
		{
			return m_DrvScannedMF.GetConnector(index);
		}
		#endregion

		#region Mainframe overrides
		/// <summary>
		/// Reports fixed PTP values instead of reading the device: slave-only off, domain 0, sync
		/// interval 1, parent role, end-to-end method, accurate clock disabled. MasterClockClass
		/// and MasterClockClassStatus are not assigned, so they keep whatever the caller passed in.
		/// </summary>
		protected override void ReadPTPSettings(ref bool SlaveOnly, ref int SlaveOnlyStatus, ref int Domain, ref int DomainStatus, ref int Accuracy, ref int AccuracyStatus, ref int SyncInterval, ref int SyncIntervalStatus, ref bool IPV6, ref int IPV6Status, ref PlazaPtpRole ptpRole, ref int ptpRoleStatus, ref string MacAddress, ref int MacAddressStatus, ref PlazaPtpMethod ptpMethod, ref int ptpMethodStatus, ref bool AccurateClockRequired, ref int AccurateClockRequiredStatus, ref int MasterClockClass, ref int MasterClockClassStatus, ref PlazaPtpAccurateClockStatus AccurateClockStatus, ref int AccurateClockStatusStatus)
		{
			SlaveOnly = false;
			SlaveOnlyStatus = (int)PlazaSettingStatus.Setting_Normal;

			Domain = 0;
			DomainStatus = (int)PlazaSettingStatus.Setting_Normal;

			Accuracy = 0;
			AccuracyStatus = (int)PlazaSettingStatus.Setting_Normal;
			SyncInterval = 1;
			SyncIntervalStatus = (int)PlazaSettingStatus.Setting_Normal;
			IPV6 = false;
			IPV6Status = (int)PlazaSettingStatus.Setting_Normal;
			ptpRole = PlazaPtpRole.PtpRole_Parent;
			ptpRoleStatus = (int)PlazaSettingStatus.Setting_Normal;
			MacAddress = string.Empty;
			MacAddressStatus = (int)PlazaSettingStatus.Setting_Normal;
			ptpMethod = PlazaPtpMethod.PtpMethod_E2E;
			ptpMethodStatus = (int)PlazaSettingStatus.Setting_Normal;
			AccurateClockRequired = false;
			AccurateClockRequiredStatus = (int)PlazaSettingStatus.Setting_Normal;
			AccurateClockStatus = PlazaPtpAccurateClockStatus.PtpParentAccurateClockStatus_Disabled;
			AccurateClockStatusStatus = (int)PlazaSettingStatus.Setting_Normal;
		}

		/// <summary>
		/// Battery auto power and auto charge are always reported as off.
		/// </summary>
		protected override void ReadBatteryPowerSettings(ref bool AutoPowerEnabled, ref int AutoPowerEnabledConflict, ref bool AutoChargeEnabled, ref int AutoChargeEnabledConflict)
		{
			AutoPowerEnabled = false;
			AutoPowerEnabledConflict = (int)PlazaSettingStatus.Setting_Normal;
			AutoChargeEnabled = false;
			AutoChargeEnabledConflict = (int)PlazaSettingStatus.Setting_Normal;
		}

		/// <summary>
		/// Name comes from the scanned record, year and day of year from the UTC clock at call
		/// time, and the time value is always 0; the password is a fixed literal.
		/// </summary>
		protected override void ReadCommonSettings(ref string Name, ref int NameConflict, ref int Year, ref int YearConflict, ref int Day, ref int DayConflict, ref double Time, ref int TimeConflict, ref string Password, ref int PasswordConflict)
		{	
			Name = m_DrvScannedMF.Name;
			NameConflict = (int)PlazaSettingStatus.Setting_Normal;
		
			// UTC is read once so Year and Day come from the same instant; two reads around the
			// year boundary could pair one year with the other year's day.
			DateTime utcTime = DateTime.UtcNow;
			Year = utcTime.Year;
			YearConflict = (int)PlazaSettingStatus.Setting_Normal;
			Day = utcTime.DayOfYear;
			DayConflict = (int)PlazaSettingStatus.Setting_Normal;

			Time = 0.00D;
			TimeConflict = (int)PlazaSettingStatus.Setting_Normal;
			Password = "Genesis";
			PasswordConflict = (int)PlazaSettingStatus.Setting_Normal;
		}

		/// <summary>
		/// ClockSelect is ignored: every external clock reports units named Clocks, unit scaling 1,
		/// clock scaling 1 and offset 0.
		/// </summary>
		protected override void ReadExtClockSettings(PlazaExtClockSelect ClockSelect, ref string UnitsName, ref int UnitsNameConflict, ref double UnitsScaling, ref int UnitsScalingConflict, ref double ClockScaling, ref int ClockScalingConflict, ref double ClockOffset, ref int ClockOffsetConflict)
		{
			UnitsName = "Clocks";
			UnitsNameConflict = (int)PlazaSettingStatus.Setting_Normal;
			UnitsScaling = 1.00D;
			UnitsScalingConflict = (int)PlazaSettingStatus.Setting_Normal;
			ClockScaling = 1.00D;
			ClockScalingConflict = (int)PlazaSettingStatus.Setting_Normal;
			ClockOffset = 0.00D;
			ClockOffsetConflict = (int)PlazaSettingStatus.Setting_Normal;
		}

		/// <summary>
		/// The scanned name doubles as the physical name, and the firmware version is reported as
		/// the software version.
		/// </summary>
		protected override void ReadInfoSettings(ref string PhysicalName, ref int PhysicalNameConflict, ref string SerialNumber, ref int SerialNumberConflict, ref string Type, ref int TypeConflict, ref string SoftwareVersion, ref int SoftwareVersionConflict)
		{
			PhysicalName = m_DrvScannedMF.Name;
			PhysicalNameConflict = (int)PlazaSettingStatus.Setting_Normal;
			SerialNumber = m_DrvScannedMF.SerialNumber;
			SerialNumberConflict = (int)PlazaSettingStatus.Setting_Normal;
			Type = m_DrvScannedMF.ModuleType;
			TypeConflict = (int)PlazaSettingStatus.Setting_Normal;

			SoftwareVersion = m_DrvScannedMF.FirmwareVersion;
			SoftwareVersionConflict = (int)PlazaSettingStatus.Setting_Normal;
		}

		/// <summary>
		/// All trigger inputs and outputs report None with zero delay; the alarm mode is the enum's
		/// default value.
		/// </summary>
		protected override void ReadTriggerIoSettings(ref PlazaExternalTriggerInMode ExtTrigInMode, ref int ExtrTrigInModeConflict, ref PlazaExternalTriggerOutMode ExtTrigOutMode, ref int ExtTrigOutModeConflict, ref PlazaAlarmOutMode AlarmMode, ref int AlarmModeConflict, ref PlazaExternalQualifierInMode QualInMode, ref int QualInModeConflict, ref PlazaTriggerBusUsage TriggerBus3Usage, ref int TriggerBus3UsageConflict, ref double TriggerDelay, ref int TriggerDelayConflict)
		{
			// Ext trigger in mode
			ExtTrigInMode = PlazaExternalTriggerInMode.ExtTriggerInMode_None;
			ExtrTrigInModeConflict = (int)PlazaSettingStatus.Setting_Normal;

			// Ext trigger out mode
			ExtTrigOutMode = PlazaExternalTriggerOutMode.ExtTriggerOutMode_None;
			ExtTrigOutModeConflict = (int)PlazaSettingStatus.Setting_Normal;
		
			// Alarm mode
			AlarmMode = default(PlazaAlarmOutMode);
			AlarmModeConflict = (int)PlazaSettingStatus.Setting_Normal;
		
			// Qualifier in mode
			QualInMode = PlazaExternalQualifierInMode.ExtQualInMode_None;
			QualInModeConflict = (int)PlazaSettingStatus.Setting_Normal;
		
			// TMB3 usage
			TriggerBus3Usage = PlazaTriggerBusUsage.TriggerBus_None;
			TriggerBus3UsageConflict = (int)PlazaSettingStatus.Setting_Normal;

			// Trigger delay
			TriggerDelay = 0.0D;
			TriggerDelayConflict = (int)PlazaSettingStatus.Setting_Normal;
		}

		/// <summary>
		/// Top dead center detection is reported disabled, with pulse select 0 and no qualifier.
		/// </summary>
		protected override void ReadTopDeadCenterSettings(ref bool Enable, ref int EnableConflict, ref int PulseSelect, ref int PulseSelectConflict, ref bool UseQualifier, ref int UseQualifierConflict)
		{
			Enable = false;
			EnableConflict = (int)PlazaSettingStatus.Setting_Normal;

			PulseSelect = 0;
			PulseSelectConflict = (int)PlazaSettingStatus.Setting_Normal;

			UseQualifier = false;
			UseQualifierConflict = (int)PlazaSettingStatus.Setting_Normal;
		}

		/// <summary>
		/// Fixed disk values: Share0 location, fixed volume usage, base name Recording with index
		/// 1, and both local disks OK with size 0.
		/// </summary>
		protected override void ReadDiskSettings(ref PlazaDiskLocation DiskLocation, ref int DiskLocationConflict, ref PlazaDiskUsage DiskUsage, ref int DiskUsageConflict, ref string RecordingBaseName, ref int RecordingBaseNameConflict, ref int RecordingIndex, ref int RecordingIndexConflict, ref PlazaLocalDiskStatus eDiskStatus1, ref int DiskStatus1Conflict, ref PlazaLocalDiskStatus eDiskStatus2, ref int DiskStatus2Conflict, ref double dTotalLocalDiskSize1, ref int TotalLocalDiskSize1Conflict, ref double dTotalLocalDiskSize2, ref int TotalLocalDiskSize2Conflict)
		{
			DiskLocation = PlazaDiskLocation.DiskLocation_Share0;
			DiskLocationConflict = (int)PlazaSettingStatus.Setting_Normal;

			DiskUsage = PlazaDiskUsage.DiskUsage_FixedVolume;
			DiskUsageConflict = (int)PlazaSettingStatus.Setting_Normal;

			RecordingBaseName = "Recording";
			RecordingBaseNameConflict = (int)PlazaSettingStatus.Setting_Normal;

			RecordingIndex = 1;
			RecordingIndexConflict = (int)PlazaSettingStatus.Setting_Normal;

			eDiskStatus1 = PlazaLocalDiskStatus.LocalDisk_OK;
			DiskStatus1Conflict = (int)PlazaSettingStatus.Setting_Normal;

			eDiskStatus2 = PlazaLocalDiskStatus.LocalDisk_OK;
			DiskStatus2Conflict = (int)PlazaSettingStatus.Setting_Normal;

			dTotalLocalDiskSize1 = 0.0D;
			TotalLocalDiskSize1Conflict = (int)PlazaSettingStatus.Setting_Normal;

			dTotalLocalDiskSize2 = 0.0D;
			TotalLocalDiskSize2Conflict = (int)PlazaSettingStatus.Setting_Normal;
		}

		/// <summary>
		/// Master TMB disabled, internal sync source and independent master/slave mode; the sync
		/// status is the enum default. DrvMainframe_Privalix overrides this to report a different
		/// sync status.
		/// </summary>
		protected override void ReadMasterTmbSettings(ref PlazaMasterTmbMode Mode, ref int ModeConflict, ref PlazaMasterTmbSyncSource SyncSource, ref int SyncSourceConflict, ref PlazaMasterTmbSyncStatus SyncStatus, ref int SyncStatusConflict, ref PlazaMasterSlaveMode MasterSlaveMode, ref int MasterSlaveModeConflict)
		{
			Mode = PlazaMasterTmbMode.MasterTmb_Disabled;
			ModeConflict = (int)PlazaSettingStatus.Setting_Normal;

			SyncSource = PlazaMasterTmbSyncSource.MasterTmb_Internal;	
			SyncSourceConflict = (int)PlazaSettingStatus.Setting_Normal;

			SyncStatus = default(PlazaMasterTmbSyncStatus);
			SyncStatusConflict = (int)PlazaSettingStatus.Setting_Normal;

			MasterSlaveMode = PlazaMasterSlaveMode.MasterSlaveMode_Independent;
			MasterSlaveModeConflict = (int)PlazaSettingStatus.Setting_Normal;
		}

		/// <summary>
		/// Network values mirror the scanned record, except DHCP, which is always reported off.
		/// </summary>
		protected override void ReadNetworkSettings(ref string NetworkName, ref int NetworkNameConflict, ref bool UseDHCP, ref int UseDHCPConflict, ref string IpAddress, ref int IpAddressConflict, ref string IpMask, ref int IpMaskConflict, ref string DefaultGateway, ref int DefaultGatewayConflict, ref string MacAddress, ref int MacAddressConflict)
		{
			NetworkName = m_DrvScannedMF.Name;
			NetworkNameConflict = (int)PlazaSettingStatus.Setting_Normal;
			UseDHCP = false;
			UseDHCPConflict = (int)PlazaSettingStatus.Setting_Normal;
			IpAddress = m_DrvScannedMF.IPAddress;
			IpAddressConflict = (int)PlazaSettingStatus.Setting_Normal;
			IpMask = m_DrvScannedMF.SubNetMask;
			IpMaskConflict = (int)PlazaSettingStatus.Setting_Normal;
			DefaultGateway = m_DrvScannedMF.GatewayIPAddress;
			DefaultGatewayConflict = (int)PlazaSettingStatus.Setting_Normal;
			MacAddress = m_DrvScannedMF.MACaddress;
			MacAddressConflict = (int)PlazaSettingStatus.Setting_Normal;
		}

		/// <summary>
		/// Only the Perception protocol is accepted; any other type throws before the device is
		/// touched. Returns false without throwing only when the scanned record's Connect fails.
		/// </summary>
		protected override bool ConnectInternal(PlazaConnectionType Type, string Parameters, string UserName, string WorkstationName, string Password)
		{
			if (Type != PlazaConnectionType.PlazaConnectionPerceptionProtocol)
				throw new System.Runtime.InteropServices.COMException(string.Format("Unable to connect via protocol {0}.", Type.ToString()));

			try
			{
				if (!m_DrvScannedMF.Connect())
					return false;

				// Recorders must exist before the channel check below, which reads them back
				// through NumRecorders and get_Recorder.
				int numberOfRecorders = GetNumberOfRecorders();

				if (numberOfRecorders > 0)
				{
					for(int i=0; i<numberOfRecorders; ++i)
						m_Recorders.Add(CreateRecorder(this,i));
				}

				if (!CommandLineArgumentParser.IgnoreChannelLimit)
				{
					bool is64Bit = (IntPtr.Size == 8);

					// Check that we don't have too many channels connected in total
					int maxChannelsAllowed = MAX_CHANNELS_32;
					if (is64Bit)
						maxChannelsAllowed = MAX_CHANNELS_64;

					long totChannels = GetChannelsInMainframe();
					// Example: 450 channels pass in a 64-bit process (limit 900) but throw in a
					// 32-bit one (limit 400); when it throws, registration below is not reached.
					if (totChannels > maxChannelsAllowed)
						throw new COMException(String.Format("Trying to connect {0} channels, which is more than currently supported {1}", totChannels, maxChannelsAllowed), unchecked((int)0x8106360C));
				}

				// Done, complete the connection process
				m_ConfigMonitor.RegisterConnected(UUID,this);
			}
			catch (COMException ex)
			{
				// COM exceptions, including the channel-limit one with its HRESULT, are passed on
				// as COMException so their error code reaches the caller.
				throw ex;
			}
			catch (Exception ex)
			{
				// Any other failure becomes a COMException carrying only the message, so COM
				// callers see a single exception type.
				throw new COMException(ex.Message);
			}

			return true;
		}

		/// <summary>
		/// Empty: no periodic work is done for these mainframes.
		/// </summary>
		protected override void PollInternal()
		{
		}

		/// <summary>
		/// Disconnects the device first, then removes the UUID from the configuration monitor, and
		/// returns true in every case.
		/// </summary>
		protected override bool DisconnectInternal()
		{
			m_DrvScannedMF.Disconnect();
			
			// Tell config monitor to unregister this connected mainframe
			m_ConfigMonitor.UnregisterConnected(UUID);

			return true;
		}

        /// <summary>
        /// Every integer capability, whichever caps is asked for, is reported unsupported; the
        /// three overrides below do the same for doubles, strings and booleans.
        /// </summary>
        protected override void GetIntegerCapabilities(Mainframe_IntCaps caps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out int iStepSize, out int[] iValueList, out PlazaEntryEnabled[] iValueUsageList)
		{
			GetUnsupportedIntegerCapabilities(out Usage, out iLower, out iUpper, out iStepSize, out iValueList, out iValueUsageList);
		}

		protected override void GetDoubleCapabilities(Mainframe_DoubleCaps dblCaps, out PlazaSettingUsage Usage, out double dLower, out double dUpper, out double dStepSize, out double[] dValueList, out PlazaEntryEnabled[] dValueUsageList)
		{
			GetUnsupportedDoubleCapabilities(out Usage, out dLower, out dUpper, out dStepSize, out dValueList, out dValueUsageList);
		}

		protected override void GetStringCapabilities(Mainframe_StringCaps strCaps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out string[] strValueList, out PlazaEntryEnabled[] strValueUsageList)
		{
			GetUnsupportedStringCapabilities(out Usage, out iLower, out iUpper, out strValueList, out strValueUsageList);
		}

		protected override void GetBooleanCapabilities(Mainframe_BooleanCaps boolCaps, out PlazaSettingUsage Usage, out bool[] bValueList, out PlazaEntryEnabled[] bValueUsageList)
		{
			GetUnsupportedBooleanCapabilities(out Usage, out bValueList, out bValueUsageList);
		}

		/// <summary>
		/// Joins the scanned IP address and the name with " - " between them.
		/// </summary>
		protected override string GetIdentifier()
		{
			return String.Format("{0} - {1}", m_DrvScannedMF.IPAddress, m_DrvScannedMF.Name);
		}
		#endregion

		#region Support Members
		/// <summary>
		/// Sums NumChannels over recorders 1 through NumRecorders; get_Recorder is 1-based, hence r
		/// + 1. A null recorder raises an assertion message and counts as zero channels instead of
		/// ending the count.
		/// </summary>
		private long GetChannelsInMainframe()
		{
			long totChannels = 0;

			for (int r = 0; r < NumRecorders; r++)
			{
				IDrvCtrlRecorder recorder = get_Recorder(r + 1);

				if (recorder == null)
				{
					percLib32.PERC_ASSERT_FAILURE_MSG("Encountered NULL recorder while counting channels");
					continue;
				}

				// Summed as long so that adding many int channel counts cannot overflow before the
				// comparison with the limit.
				totChannels += (long)recorder.NumChannels;
			}

			return totChannels;
		}
		#endregion
	}
}
