// Stand-in for the driver server's COM type library (PerceptionDriver): its enumerations, with the members the plug-ins use.
namespace PerceptionDriver
{
	public enum Recording_State
	{
		RECORDING_STATE__STOP,
		RECORDING_STATE__PAUSE,
		RECORDING_STATE__RUN,
	}

	public enum ConnectionProtocolType
	{
		CONNTYPE__CUSTOM,
	}

	public enum PlazaConnectionType
	{
		PlazaConnectionPerceptionProtocol,
	}

	public enum PlazaNetworkConfigResult
	{
		CFG_RES__UNCONFIGURED,
	}

	public enum PlazaNetworkIDMethod
	{
		NIM_UNKNOWN,
		NIM_DHCP,
	}

	public enum PlazaIdentificationMethod
	{
		PLZ_IDENTIFY_NONE,
	}

	public enum PlazaCommunicationStatus
	{
		CST_NONE,
	}

	public enum PlazaAcquisitionCommand
	{
		PlazaAcquisitionCommand_ExecuteActivate,
	}

	public enum PlazaAcquisitionState
	{
		PlazaAcquisitionState_Idle,
		PlazaAcquisitionState_Active,
		PlazaAcquisitionState_Executing,
	}

	public enum PlazaGuiMode
	{
		PlazaGuiMode_Record,
		PlazaGuiMode_Scope,
		PlazaGuiMode_RecordUserDefined,
		PlazaGuiMode_RecordTriggered,
		PlazaGuiMode_PlaybackUserDefined,
	}

	public enum PlazaSettingStatus
	{
		Setting_Normal,
	}

	public enum PlazaSettingUsage
	{
		plaSettingNotUsed,
		plaSettingAlwaysEnabled,
		PlazaSettingUsage_Settable,
		PlazaSettingUsage_SettableNotOverridable,
	}

	public enum PlazaSettingType
	{
	}

	public enum PlazaEntryType
	{
	}

	public enum PlazaEntryEnabled
	{
		PlazaEntryEnabled_Off,
	}

	public enum PlazaSampleWidth
	{
		PlazaSampleWidth_Double,
	}

	public enum PlazaStorageMode
	{
		PlazaStorageMode_Triggered,
		PlazaStorageMode_Continuous,
		PlazaStorageMode_Single,
		PlazaStorageMode_Scope,
	}

	public enum PlazaRecordingMode
	{
		PlazaRecordingMode_Off,
	}

	public enum PlazaSweepMode
	{
		PlazaSweepMode_On,
	}

	public enum PlazaClockSource
	{
	}

	public enum PlazaTriggerBusMode
	{
	}

	public enum PlazaPtpRole
	{
		PtpRole_Parent,
	}

	public enum PlazaPtpMethod
	{
		PtpMethod_E2E,
	}

	public enum PlazaPtpAccurateClockStatus
	{
		PtpParentAccurateClockStatus_Disabled,
	}

	public enum PlazaExtClockSelect
	{
	}

	public enum PlazaExternalTriggerInMode
	{
		ExtTriggerInMode_None,
	}

	public enum PlazaExternalTriggerOutMode
	{
		ExtTriggerOutMode_None,
	}

	public enum PlazaAlarmOutMode
	{
	}

	public enum PlazaExternalQualifierInMode
	{
		ExtQualInMode_None,
	}

	public enum PlazaTriggerBusUsage
	{
		TriggerBus_None,
	}

	public enum PlazaDiskLocation
	{
		DiskLocation_Share0,
	}

	public enum PlazaDiskUsage
	{
		DiskUsage_FixedVolume,
	}

	public enum PlazaLocalDiskStatus
	{
		LocalDisk_OK,
	}

	public enum PlazaMasterTmbMode
	{
		MasterTmb_Disabled,
	}

	public enum PlazaMasterTmbSyncSource
	{
		MasterTmb_Internal,
	}

	public enum PlazaMasterTmbSyncStatus
	{
		MasterTmbSync_Ptp,
	}

	public enum PlazaMasterSlaveMode
	{
		MasterSlaveMode_Independent,
	}

	public enum PlazaMoniTgMode
	{
	}

	public enum PlazaMoniDataMode
	{
		plaModeStandardSampleData,
	}

	public enum PlazaAlarmMode
	{
		plaAlarmModeOff,
	}

	public enum PlazaTriggerDirection
	{
		plaTrigDirBelow,
	}

	public enum PlazaTriggerMode
	{
	}

	public enum PlazaChPowerStatus
	{
		plaChPowerStatusOff,
	}

	public enum PlazaPulseDetectorMode
	{
		plaPulseDetectorModeOff,
	}

	public enum PlazaTimerMode
	{
		plaTimerModeOff,
	}

	public enum PlazaBalanceStatus
	{
		plaBalanceStatusFail,
	}

	public enum PlazaCalibrationSource
	{
		plaCalibrationSourceShunt,
	}

	public enum PlazaCalibrationStatus
	{
		plaCalibrationStatusFail,
	}

	public enum PlazaCompletionType
	{
		plaCompletionTypeFull,
	}

	public enum PlazaBridgeSetupMode
	{
		plaBridgeSetupModeQualitative,
	}

	public enum PlazaScMode
	{
		plaScModeAnalog,
	}

	public enum PlazaInputCoupling
	{
		plaCouplingDC,
	}

	public enum PlazaSignalCoupling
	{
		plaSignalCouplingDirect,
	}

	public enum PlazaExcitationType
	{
		plaExcitationDCVoltage,
	}

	public enum PlazaFilterType
	{
		plaFilterType_8PoleBessel,
	}

	public enum PlazaFilterMode
	{
		plaFilterModeLP,
	}

	public enum PlazaThermoCoupleType
	{
		plaThermoCoupleType_E,
	}

	public enum PlazaThermoCoupleScale
	{
		plaThermoCoupleScale_DegreesC,
	}

	public enum PlazaTestSignalType
	{
	}

	public enum PlazaTestSignalMode
	{
	}

	public enum PlazaSensorType
	{
		plaSensorTypeNotUsed,
	}

	public enum PlazaSensorDataSource
	{
		plaSensorSourceManual,
	}

	public enum PlazaLinearizationType
	{
		plaLinearizationTypeOff,
	}

	public enum PlazaSensorStatus
	{
		plaSensorStatusNotUsed,
	}
}
