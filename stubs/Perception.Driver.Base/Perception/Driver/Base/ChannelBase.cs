// Stand-in for the driver server's framework (Perception.Driver.Base): a channel of a recorder, numbered from 1 in the
// order the recorder creates its channels. Its name, enabled state, units and display range are read from the driver's
// settings.
using System;
using PerceptionDriver;

namespace Perception.Driver.Base
{
	public abstract class ChannelBase : DriverNodeBase, IDrvCtrlChannel
	{
		private readonly int m_nIndex;

		protected ChannelBase(RecorderBase recorder)
		{
			m_nIndex = recorder.NumChannels + 1;
		}

		/// <summary>The channel's number in its recorder, from 1.</summary>
		public int Index
		{
			get { return m_nIndex; }
		}

		public int GetIndex()
		{
			return m_nIndex;
		}

		public abstract PNRFRecordingWriter.RWChannelType ChannelType { get; }

		public string Name
		{
			get { return ReadCommonSettings().Name.Value; }
		}

		public bool IsEnabled()
		{
			return ReadCommonSettings().Enabled.Value;
		}

		public string Units
		{
			get
			{
				double multiplier = 1.0, offset = 0.0;
				int multiplierConflict = 0, offsetConflict = 0, unitsConflict = 0;
				string units = string.Empty;
				ReadUserScalingSettings(ref multiplier, ref multiplierConflict, ref offset, ref offsetConflict, ref units, ref unitsConflict);
				return units;
			}
		}

		/// <summary>The range the channel's values are shown in: its input range.</summary>
		public void GetDisplayFromTo(out double dDisplayFrom, out double dDisplayTo)
		{
			double upper = 0, lower = 0, actualUpper = 0, actualLower = 0, span = 0, offset = 0, gain = 0;
			int upperConflict = 0, lowerConflict = 0, actualUpperConflict = 0, actualLowerConflict = 0, spanConflict = 0, offsetConflict = 0, gainConflict = 0, variableGainConflict = 0;
			bool variableGain = false;
			ReadInputRangeSettings(ref upper, ref upperConflict, ref lower, ref lowerConflict, ref actualUpper, ref actualUpperConflict, ref actualLower, ref actualLowerConflict, ref span, ref spanConflict, ref offset, ref offsetConflict, ref gain, ref gainConflict, ref variableGain, ref variableGainConflict);
			dDisplayFrom = lower;
			dDisplayTo = upper;
		}

		private CommonChannelSettingsBlock ReadCommonSettings()
		{
			CommonChannelSettingsBlock settingsBlock = new CommonChannelSettingsBlock();
			settingsBlock.Enabled.Value = true;
			settingsBlock.Name.Value = string.Empty;
			ReadCommonSettings(settingsBlock);
			return settingsBlock;
		}

		protected abstract void ReadCommonSettings(CommonChannelSettingsBlock settingsBlock);
		protected abstract void ReadAlarmSettings(ref PlazaAlarmMode AlarmMode, ref int ModeConflict, ref double PrimaryLevel, ref int PrimaryLevelConflict, ref double SecondaryLevel, ref int SecondaryLevelConflict, ref PlazaTriggerDirection Direction, ref int DirectionConflict, ref int ChannelSelect, ref int ChannelSelectConflict);
		protected abstract void ReadCalibrationInfo(ref DateTime CalibrationDate, ref int CalibrationDateConflict, ref DateTime VerificationDate, ref int VerificationDateConflict, ref string CalibrationLab, ref int CalibrationLabConflict, ref string VerificationLab, ref int VerificationLabConflict);
		protected abstract void ReadInfoSettings(ref string PhysicalName, ref int PhysicalNameConflict, ref string SerialNumber, ref int SerialNumberConflict, ref string Type, ref int TypeConflict, ref string SoftwareVersion, ref int SoftwareVersionConflict);
		protected abstract void ReadPowerControlsettings(ref bool AmplifierPowerEnabled, ref int AmplifierPowerEnabledConflict, ref bool AmplifierOutEnabled, ref int AmplifierOutEnabledConflict, ref PlazaChPowerStatus PowerStatus, ref int PowerStatusConflict);
		protected abstract void ReadPulseDetectorSettings(ref PlazaPulseDetectorMode DetectorMode, ref int DetectorModeConflict, ref double PulseDetectorWindow, ref int PulseDetectorWindowConflict);
		protected abstract void ReadRepeatTimerSettings(ref PlazaTimerMode TimerMode, ref int TimerModeConflict, ref double TimerWindowStart, ref int TimerWindowStartConflict, ref double TimerWindowWidth, ref int TimerWindowWidthConflict, ref double EventHoldOffTime, ref int EventHoldOffTimeConflict, ref int EventOccurrences, ref int EventOccurrencesConflict);
		protected abstract void ReadBridgeBalancingSettings(ref bool AutoBalancingEnabled, ref int AutoBalancingEnabledConflict, ref double BalanceValue, ref int BalanceValueConflict, ref int GroupBalanceSelection, ref int GroupBalanceSelectionConflict, ref PlazaBalanceStatus BalanceStatus, ref int BalanceStatusConflict);
		protected abstract void ReadBridgeCalibrationSettings(ref bool InternalShuntUsed, ref int InternalShuntUsedConflict, ref double ShuntValue, ref int ShuntValueConflict, ref PlazaCalibrationSource CalibrationSource, ref int CalibrationSourceConflict, ref double ShuntDeflection, ref int ShuntDeflectionConflict, ref bool ShuntAutoCalEnabled, ref int AutoCalEnabledConflict, ref int GroupCalSelection, ref int GroupCalSelectionConflict, ref PlazaCalibrationStatus CalibrationStatus, ref int CalibrationStatusConflict);
		protected abstract void ReadBridgeSetupSettings(ref double OverallSensitivity, ref int OverallSensitivityConflict, ref PlazaCompletionType CompletionType, ref int CompletionTypeConflict, ref PlazaBridgeSetupMode SetupMode, ref int SetupModeConflict, ref double GaugeFactor, ref int GaugeFactorConflict, ref double BridgeFactor, ref int BridgeFactorConflict, ref double NominalValue, ref int NominalValueConflict, ref double Sensitivity, ref int SensitivityConflict, ref double SensorResistance, ref int SensorResistanceConflict, ref double CompletionResistance, ref int CompletionResistanceConflict, ref bool ElasticModulusUsed, ref int ElasticModulusUsedConflict, ref double ElasticModulus, ref int ElasticModulusConflict, ref double NominalValueUnitsScaling, ref int NominalValueUnitsScalingConflict);
		protected abstract void ReadCouplingSettings(ref PlazaInputCoupling InCoupling, ref int InCouplingConflict, ref PlazaSignalCoupling SigCoupling, ref int SigCouplingConflict, ref double MeasuringPeriod, ref int PeriodConflict, ref double ReferenceLevel, ref int RefLevelConflict, ref double Impedance, ref int ImpedanceConflict, ref double InputCapacityLow, ref int InputCapacityLowConflict, ref double InputCapacityHigh, ref int InputCapacityHighConflict);
		protected abstract void ReadExcitationSettings(ref bool Enable, ref int EnableConflict, ref PlazaExcitationType Type, ref int TypeConflict, ref double Voltage, ref int VoltageConflict, ref double Current, ref int CurrentConflict);
		protected abstract void ReadFilterSettings(ref PlazaFilterType Type, ref int TypeConflict, ref PlazaFilterMode Mode, ref int ModeConflict, ref double TrackingRatio, ref int TrackingRatioConflict, ref double Frequency, ref int FrequencyConflict, ref double TrackingRatioLow, ref int TrackingRatioLowConflict, ref double FrequencyLow, ref int FrequencyLowConflict);
		protected abstract void ReadInputRangeSettings(ref double UpperValue, ref int UpperValueConflict, ref double LowerValue, ref int LowerValueConflict, ref double ActualUpperValue, ref int ActualUpperValueConflict, ref double ActualLowerValue, ref int ActualLowerValueConflict, ref double Span, ref int SpanConflict, ref double Offset, ref int OffsetConflict, ref double Gain, ref int GainConflict, ref bool VariableGain, ref int VariableGainConflict);
		protected abstract void ReadThermoCoupleSettings(ref PlazaThermoCoupleType Type, ref int TypeConflict, ref PlazaThermoCoupleScale Scale, ref int ScaleConflict);
		protected abstract void ReadUserScalingSettings(ref double Multiplier, ref int MultiplierConflict, ref double Offset, ref int OffsetConflict, ref string UserUnits, ref int UserUnitsConflict);
		protected abstract void ReadTestSignalSettings(ref PlazaTestSignalType Type, ref int TypeConflict, ref PlazaTestSignalMode Mode, ref int ModeConflict, ref double Frequency, ref int FrequencyConflict, ref double Amplitude, ref int AmplitudeConflict, ref double Offset, ref int OffsetConflict);
		protected abstract void ReadTriggerLevels(ref PlazaTriggerMode TriggerMode, ref int ModeConflict, ref double PrimaryLevel, ref int PrimaryLevelConflict, ref double SecondaryLevel, ref int SecondaryLevelConflict, ref PlazaTriggerDirection Direction, ref int DirectionConflict, ref double Hysteresis, ref int HysteresisConflict, ref bool DeltaTimeTriggerWindowEnabled, ref int DeltaTimeTriggerWindowEnabledConflict, ref double DeltaTimeTriggerWindow, ref int DeltaTimeTriggerWindowConflict, ref int ChannelSelect, ref int ChannelSelectConflict);
		protected abstract void ReadSensorSettings(ref string Name, ref int NameConflict, ref PlazaSensorType SensorType, ref int SensorTypeConflict, ref PlazaSensorDataSource SensorDataSource, ref int SensorDataSourceConflict, ref bool AutoDetectTEDS, ref int AutoDetectTEDSConflict, ref PlazaLinearizationType LinearizationType, ref int LinearizationTypeConflict, ref System.Array LinearizationData, ref int LinearizationDataConflict, ref PlazaSensorStatus sensorStatus, ref int sensorStatusConflict);
		protected abstract int GetADCConverterBitWidth();
		protected abstract MonitorDataBase SubscribeMonitorDataInternal(int MMPairsPerBuffer, double TimePerBuffer, PlazaMoniTgMode TgMode, double TimeShift, PlazaMoniDataMode MonitorMode, int ReductionFactor);
		protected abstract void PollInternal();

		protected abstract void GetDoubleArrayCapabilities(AnalogChannel_DblArrCaps dblArrCaps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out int iStepSize, out int[] iValueList, out PlazaEntryEnabled[] iValueUsageList);
		protected abstract void GetIntegerCapabilities(AnalogChannel_IntCaps AnalogChannel_IntCaps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out int iStepSize, out int[] iValueList, out PlazaEntryEnabled[] iValueUsageList);
		protected abstract void GetDoubleCapabilities(AnalogChannel_DoubleCaps dblCaps, out PlazaSettingUsage Usage, out double dLower, out double dUpper, out double dStepSize, out double[] dValueList, out PlazaEntryEnabled[] dValueUsageList);
		protected abstract void GetStringCapabilities(AnalogChannel_StringCaps strCaps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out string[] strValueList, out PlazaEntryEnabled[] strValueUsageList);
		protected abstract void GetBooleanCapabilities(AnalogChannel_BooleanCaps boolCaps, out PlazaSettingUsage Usage, out bool[] bValueList, out PlazaEntryEnabled[] bValueUsageList);
	}
}
