// Stand-in for the enumerations of the mainframe engine's real-time formula database interop.
// Where the callers use several names for one value, the names are aliases.
namespace Perception.ILO.Engine
{
	public enum CtrlRTFormulaDBResult
	{
		RTFDBRES_DEPLOY_OK = 0,
		Success = 0,
		drcSuccess = 0,
		CTRL_RTFDB_RESULT_OK = 0,
		CtrlRTFormulaDBResult_OK = 0,
		CTRL_RTFDB_RESULT_FAIL = -1,
		CtrlRTFormulaDBResult_Failed = -1,
		cwFault = -1,
		INVALID_ARG = -2,
		RTFDBRES_DEPLOY_NoSuchEntry = 1,
		RTFDBRES_DEPLOY_DuplicateChID,
		RTFDBRES_DEPLOY_Nok,
		RTFDBRES_DEPLOY_CyclicDependency,
		RTFDBRES_DEPLOY_NotAllowedWhileAcquiringData,
		RTFDBRES_DEPLOY_DeploymentFailed,
		RTFDBRES_DEPLOY_NotSupported,
		RTFDBRES_DEPLOY_OutOfResources,
		RTFDBRES_DEPLOY_ExternalClockMode,
		RTFDBRES_DEPLOY_DuplicateNodeID,
		RTFDBRES_DEPLOY_NotLicensed,
		RTFDBRES_DEPLOY_InvalidInputChannel,
		RTFDBRES_DEPLOY_InvalidSubscriptionID,
		RTFDBRES_DEPLOY_InconsistentAdministration,
		RTFDBRES_DEPLOY_FieldBusPolicy,
		RTFDBRES_DEPLOY_FieldBusIndices,
		RTFDBRES_DEPLOY_InvalidRecorder,
		RTFDBRES_DEPLOY_InvalidOperation,
		RTFDBRES_DEPLOY_UnknownNodeID,
		RTFDBRES_DEPLOY_LatencyExceeded,
		RTFDBRES_DEPLOY_NoRTFDBRecorders,
		RTFDBRES_DEPLOY_AcqCPUOutOfResources,
		RTFDBRES_DEPLOY_MaxNrOfIntCalculationsExceeded,
		RTFDBRES_DEPLOY_XbSyncError,
		RTFDBRES_DEPLOY_OutOfEventCycleReceivers,
		RTFDBRES_DEPLOY_OutOfCycleTimers,
		RTFDBRES_DEPLOY_OutOfCycleDetectors,
		RTFDBRES_DEPLOY_OutOfResultBuffers,
		RTFDBRES_DEPLOY_OutOfSyncTransportMemory,
		RTFDBRES_DEPLOY_OutOfAsyncStorageBuffers,
		RTFDBRES_DEPLOY_NoAsyncSubscriptionGroup,
		RTFDBRES_DEPLOY_TooFewArguments,
		RTFDBRES_DEPLOY_TooManyArguments,
		// 44..53: the n-th operand of the node is undefined
		RTFDBRES_DEPLOY_NodeID1Undefined = 44,
		RTFDBRES_DEPLOY_NodeID2Undefined,
		RTFDBRES_DEPLOY_NodeID3Undefined,
		RTFDBRES_DEPLOY_NodeID4Undefined,
		RTFDBRES_DEPLOY_NodeID5Undefined,
		RTFDBRES_DEPLOY_NodeID6Undefined,
		RTFDBRES_DEPLOY_NodeID7Undefined,
		RTFDBRES_DEPLOY_NodeID8Undefined,
		RTFDBRES_DEPLOY_NodeID9Undefined,
		RTFDBRES_DEPLOY_NodeID10Undefined,
		RTFDBRES_DEPLOY_OutOfEventCycleDetectors,
		RTFDBRES_DEPLOY_SampleFrequencyTooLow,
		RTFDBRES_DEPLOY_StorageModeABA_Notsupported,
		RTFDBRES_DEPLOY_XbSyncMathNotAllowed,
		RTFDBRES_DEPLOY_TooManyAsyncCyclesPerRecorder,
		RTFDBRES_DEPLOY_IncorrectNrOfNodes,
		RTFDBRES_DEPLOY_OutOfHWFilters,
		RTFDBRES_DEPLOY_HWFilterAlreadyUsed,
		RTFDBRES_DEPLOY_CalculationLatencyExceeded,
		RTFDBRES_DEPLOY_ItfModCPU_OutOfResources,
		RTFDBRES_DEPLOY_SampleFrequencyTooHigh,
	}

	public enum CtrlRTFormulaDBResultType
	{
		RTFDBRESTYPE_NONE = 0,
		CtrlRTFormulaDBResult_Invalid = 0,
		CtrlRTFormulaDBResult_NotAvailable = 1,
		CtrlRTFormulaDBResult_PushPerExecution = 2,
		CtrlRTFormulaDBResult_PushPerAggregation = 3,
		rtFormulaResult_ScalarResult = 4,
	}

	public enum CtrlRTFormulaDBSourceType
	{
		Unset = 0,
		CTRL_RTFDB_SOURCE_NOTSPECIFIED = 0,
		OutputObjChannel = 1,
		CTRL_RTFDB_SOURCE_EQUATION = 1,
		FormulaObjChannel = 2,
		CTRL_RTFDB_SOURCE_FORMULA = 2,
		CTRL_RTFDB_SOURCE_CONSTANT = 3,
	}

	public enum CtrlRTFormulaDBOperation
	{
		CTRL_RTFDB_FUNCTIONOP_ADD = 1, Add = 1,
		CTRL_RTFDB_FUNCTIONOP_SUBTRACT = 2, RTFDB_OP_SUBTRACT = 2,
		CTRL_RTFDB_FUNCTIONOP_MULTIPLY = 3, RTFDB_OP_MULTIPLY = 3,
		CTRL_RTFDB_FUNCTIONOP_DIVIDE = 4, Divide = 4,
		CTRL_RTFDB_FUNCTIONOP_NEGATE = 5, RTFDB_OP_MINUS = 5,
		Atan, Atan2, HWFilter, Integrate, Max, Min, Modulo, Sqrt, cAbs, cDegreesToRadians, cRadiansToDegrees, cSin,
		RTFDB_OP_COS, RTFDB_OP_TAN, RTFDB_OP_SAMPLE_COUNT, cDQ0Transformation, SpaceVector, SpaceVectorInverse,
		RT_BESSEL_FILTERBP, RT_BESSEL_FILTERHP, RT_BESSEL_FILTERLP, RT_BUTTERWORTH_FILTERBP, RT_BUTTERWORTH_FILTERHP, RT_BUTTERWORTH_FILTERLP,
		ctrlRTFormulaDBFilterChebyshevBP, ctrlRTFormulaDBFilterChebyshevHP, ctrlRTFormulaDBFilterChebyshevLP,
		ctrlRTFormulaDBRamp, ctrlRTFormulaDBSineWave,
		RTFDB_BLKOP_CYCLEDETECT_SC_Calc, RTFDB_BLKOP_CYCLEINTERVAL_SC_Calc, ctrlRTFormulaDBCycleEvent,
		RTFDB_BLKOP_CYCLEMAX_SD_Calc, RTFDB_BLKOP_CYCLEMEAN_SD_Calc, RTFDB_BLKOP_CYCLEMIN_SD_Calc, RTFDB_BLKOP_CYCLEPEAKTOPEAK_SD_Calc,
		RTFDB_BLKOP_CYCLERMS_SD_Calc, RTFDB_BLKOP_HARMONICSIEC61000_Calc, ctrlRTFormulaDBCycleCrestFactor, ctrlRTFormulaDBCycleFundamentalRMS,
		rtCycleArea, rtCycleCount, rtCycleEnergy, rtCycleFrequency, rtCycleFundPhase, rtCyclePhase, rtCycleRPM, rtCycleTHD,
	}

	public enum CtrlRTFormulaDBDeploymentReason
	{
		Deploy = 0,
		ResendStatuses = 1,
	}

	public enum CtrlRTFormulaDBParamStatus
	{
		Ok = 0,
		AdjustedToSystemLimit = 1,
	}

	public enum CtrlFieldBusConfigurationMode
	{
		cfbConfigModeUnspecified = 0,
		cfbConfigMode2FrameSlots,
		cfbConfigMode4FrameSlots,
		cfbConfigMode6FrameSlots,
		cfbConfigMode8FrameSlots,
		cfbConfigMode12FrameSlots,
		cfbConfigModeMax,
	}

	[System.Flags]
	public enum CtrlFieldBusSettingItem
	{
		cfbMaskConfigMode = 1,
	}

	public enum CtrlSettingUsage
	{
		CtrlSettingUsage_NotSupported = 0,
		CtrlSettingUsage_Read,
		CtrlSettingUsage_Write_Read,
	}

	public enum CtrlSettingType
	{
		CtrlSettingType_NotSupported = 0,
		CtrlSettingType_String,
		CtrlSettingType_Integer,
		CtrlSettingType_Double,
		CtrlSettingType_Combobox,
	}

	public enum CtrlEntryType
	{
		CtrlEntryType_NotSupported = 0,
		CtrlEntryType_TextBox,
	}

	public enum CtrlEntryEnabled
	{
		CtrlEntryEnabled_Disabled = 0,
		CtrlEntryEnabled_Enabled,
	}

	/// <summary>Kind of an entry of the mainframe's source list.</summary>
	[System.Flags]
	public enum RTFSourceType
	{
		OutputsSource = 1,
		LinkedSource = 2,
		RTFSourceTypeConstant = 4,
		All = 7,
	}

	public enum RTFSourcesValidateName
	{
		DONT_TRY_TO_FIX_NAME = 0,
		TRY_TO_FIX_NAME = 1,
	}
}
