namespace Perception.Driver.CommonApi.HWNodes.Channel
{
    using System;
    using Perception.Driver.Base;
    using Perception.Driver.CommonApi.HWNodes.Recorder;
    using Perception.CommonApi.APIWrapper.Interfaces;
    using Perception.Driver.CommonApi;
    using Perception.Win32;
    using PerceptionDriver;

    /// <summary>
    /// Channel of a recorder accessed through the common API.
    /// </summary>
    public class DrvChannel : ChannelBase
    {
        /// <summary> index of the channel: same in driver and in the API </summary>
        protected int m_ChannelIndex;
        /// <summary> index of a signal in the channel </summary>
        private int m_SignalIndex;
        /// <summary> Recorder index </summary>
        private int m_RecorderIndex;
        /// <summary> Channel </summary>
        private IChannel m_Channel;
        /// <summary> Signal </summary>
        private ISignal m_Signal;
        /// <summary> Sample interval </summary>
        private double m_dSampleInterval;

        /// <summary> Flag to indicate whether the "first" Async sample has been received.</summary>
        private bool m_bFirstAsyncSampleReceived;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="recorder">The recorder.</param>
        /// <param name="channelIndex">Tthe channel index</param>
        protected DrvChannel(DrvRecorder recorder, int channelIndex)
            : base(recorder)
        {
            this.m_SignalIndex = 0;
            this.m_ChannelIndex = channelIndex;
            this.m_RecorderIndex = recorder.GetIndex();
            this.m_Channel = recorder.GetChannel(channelIndex);
            this.m_Signal = this.m_Channel.Signals[this.m_SignalIndex];
        }

        /// <summary>
        /// Gets the type of the channel.
        /// </summary>
        /// <value>
        /// The type of the channel.
        /// </value>
        public override PNRFRecordingWriter.RWChannelType ChannelType
        {
            get
            {
                if (this.m_Channel.IsSynchronous == true)
                {
                    return PNRFRecordingWriter.RWChannelType.RWCT_SYNC;
                }
                else
                {
                    return PNRFRecordingWriter.RWChannelType.RWCT_ASYNC;
                }
            }
        }

        /// <summary>
        /// Reads the alarm settings.
        /// </summary>
        /// <param name="AlarmMode">The alarm mode.</param>
        /// <param name="ModeConflict">The mode conflict.</param>
        /// <param name="PrimaryLevel">The primary level.</param>
        /// <param name="PrimaryLevelConflict">The primary level conflict.</param>
        /// <param name="SecondaryLevel">The secondary level.</param>
        /// <param name="SecondaryLevelConflict">The secondary level conflict.</param>
        /// <param name="Direction">The direction.</param>
        /// <param name="DirectionConflict">The direction conflict.</param>
        /// <param name="ChannelSelect">The channel select.</param>
        /// <param name="ChannelSelectConflict">The channel select conflict.</param>
        protected override void ReadAlarmSettings(ref PlazaAlarmMode AlarmMode, ref int ModeConflict, ref double PrimaryLevel, ref int PrimaryLevelConflict, ref double SecondaryLevel, ref int SecondaryLevelConflict, ref PlazaTriggerDirection Direction, ref int DirectionConflict, ref int ChannelSelect, ref int ChannelSelectConflict)
        {
            AlarmMode = PlazaAlarmMode.plaAlarmModeOff;
            ModeConflict = 0;
            PrimaryLevel = 1.0;
            PrimaryLevelConflict = 0;
            SecondaryLevel = 2.0;
            SecondaryLevelConflict = 0;
            Direction = PlazaTriggerDirection.plaTrigDirBelow;
            DirectionConflict = 0;
            ChannelSelect = 0;
            ChannelSelectConflict = 0;
        }

        /// <summary>
        /// Reads the calibration information.
        /// </summary>
        /// <param name="CalibrationDate">The calibration date.</param>
        /// <param name="CalibrationDateConflict">The calibration date conflict.</param>
        /// <param name="VerificationDate">The verification date.</param>
        /// <param name="VerificationDateConflict">The verification date conflict.</param>
        /// <param name="CalibrationLab">The calibration lab.</param>
        /// <param name="CalibrationLabConflict">The calibration lab conflict.</param>
        /// <param name="VerificationLab">The verification lab.</param>
        /// <param name="VerificationLabConflict">The verification lab conflict.</param>
        protected override void ReadCalibrationInfo(ref DateTime CalibrationDate, ref int CalibrationDateConflict, ref DateTime VerificationDate, ref int VerificationDateConflict, ref string CalibrationLab, ref int CalibrationLabConflict, ref string VerificationLab, ref int VerificationLabConflict)
        {
            CalibrationDate = DateTime.MinValue;
            CalibrationDateConflict = 0;
            VerificationDate = DateTime.MinValue;
            VerificationDateConflict = 0;
            CalibrationLab = String.Empty;
            CalibrationLabConflict = 0;
            VerificationLab = String.Empty;
            VerificationLabConflict = 0;
        }

        /// <summary>
        /// Reads the information settings.
        /// </summary>
        /// <param name="PhysicalName">Name of the physical.</param>
        /// <param name="PhysicalNameConflict">The physical name conflict.</param>
        /// <param name="SerialNumber">The serial number.</param>
        /// <param name="SerialNumberConflict">The serial number conflict.</param>
        /// <param name="Type">The type.</param>
        /// <param name="TypeConflict">The type conflict.</param>
        /// <param name="SoftwareVersion">The software version.</param>
        /// <param name="SoftwareVersionConflict">The software version conflict.</param>
        protected override void ReadInfoSettings(ref string PhysicalName, ref int PhysicalNameConflict, ref string SerialNumber, ref int SerialNumberConflict, ref string Type, ref int TypeConflict, ref string SoftwareVersion, ref int SoftwareVersionConflict)
        {
            PhysicalName = this.FormatPhysicalName();
            PhysicalNameConflict = 0;
            SerialNumber = String.Empty;
            SerialNumberConflict = 0;
            Type = String.Empty;
            TypeConflict = 0;
            SoftwareVersion = String.Empty;
            SoftwareVersionConflict = 0;
        }

        /// <summary>
        /// Reads the power controlsettings.
        /// </summary>
        /// <param name="AmplifierPowerEnabled">if set to <c>true</c> [amplifier power enabled].</param>
        /// <param name="AmplifierPowerEnabledConflict">The amplifier power enabled conflict.</param>
        /// <param name="AmplifierOutEnabled">if set to <c>true</c> [amplifier out enabled].</param>
        /// <param name="AmplifierOutEnabledConflict">The amplifier out enabled conflict.</param>
        /// <param name="PowerStatus">The power status.</param>
        /// <param name="PowerStatusConflict">The power status conflict.</param>
        protected override void ReadPowerControlsettings(ref bool AmplifierPowerEnabled, ref int AmplifierPowerEnabledConflict, ref bool AmplifierOutEnabled, ref int AmplifierOutEnabledConflict, ref PlazaChPowerStatus PowerStatus, ref int PowerStatusConflict)
        {
            AmplifierPowerEnabled = false;
            AmplifierPowerEnabledConflict = 0;
            AmplifierOutEnabled = false;
            AmplifierOutEnabledConflict = 0;
            PowerStatus = PlazaChPowerStatus.plaChPowerStatusOff;
            PowerStatusConflict = 0;
        }

        /// <summary>
        /// Reads the pulse detector settings.
        /// </summary>
        /// <param name="DetectorMode">The detector mode.</param>
        /// <param name="DetectorModeConflict">The detector mode conflict.</param>
        /// <param name="PulseDetectorWindow">The pulse detector window.</param>
        /// <param name="PulseDetectorWindowConflict">The pulse detector window conflict.</param>
        protected override void ReadPulseDetectorSettings(ref PlazaPulseDetectorMode DetectorMode, ref int DetectorModeConflict, ref double PulseDetectorWindow, ref int PulseDetectorWindowConflict)
        {
            DetectorMode = PlazaPulseDetectorMode.plaPulseDetectorModeOff;
            DetectorModeConflict = 0;
            PulseDetectorWindow = 0.0;
            PulseDetectorWindowConflict = 0;
        }

        /// <summary>
        /// Reads the repeat timer settings.
        /// </summary>
        /// <param name="TimerMode">The timer mode.</param>
        /// <param name="TimerModeConflict">The timer mode conflict.</param>
        /// <param name="TimerWindowStart">The timer window start.</param>
        /// <param name="TimerWindowStartConflict">The timer window start conflict.</param>
        /// <param name="TimerWindowWidth">Width of the timer window.</param>
        /// <param name="TimerWindowWidthConflict">The timer window width conflict.</param>
        /// <param name="EventHoldOffTime">The event hold off time.</param>
        /// <param name="EventHoldOffTimeConflict">The event hold off time conflict.</param>
        /// <param name="EventOccurrences">The event occurrences.</param>
        /// <param name="EventOccurrencesConflict">The event occurrences conflict.</param>
        protected override void ReadRepeatTimerSettings(ref PlazaTimerMode TimerMode, ref int TimerModeConflict, ref double TimerWindowStart, ref int TimerWindowStartConflict, ref double TimerWindowWidth, ref int TimerWindowWidthConflict, ref double EventHoldOffTime, ref int EventHoldOffTimeConflict, ref int EventOccurrences, ref int EventOccurrencesConflict)
        {
            TimerMode = PlazaTimerMode.plaTimerModeOff;
            TimerModeConflict = 0;
            TimerWindowStart = 0.0;
            TimerWindowStartConflict = 0;
            TimerWindowWidth = 0.0;
            TimerWindowWidthConflict = 0;
            EventHoldOffTime = 0.0;
            EventHoldOffTimeConflict = 0;
            EventOccurrences = 0;
            EventOccurrencesConflict = 0;
        }

        /// <summary>
        /// Reads the bridge balancing settings.
        /// </summary>
        /// <param name="AutoBalancingEnabled">if set to <c>true</c> [automatic balancing enabled].</param>
        /// <param name="AutoBalancingEnabledConflict">The automatic balancing enabled conflict.</param>
        /// <param name="BalanceValue">The balance value.</param>
        /// <param name="BalanceValueConflict">The balance value conflict.</param>
        /// <param name="GroupBalanceSelection">The group balance selection.</param>
        /// <param name="GroupBalanceSelectionConflict">The group balance selection conflict.</param>
        /// <param name="BalanceStatus">The balance status.</param>
        /// <param name="BalanceStatusConflict">The balance status conflict.</param>
        protected override void ReadBridgeBalancingSettings(ref bool AutoBalancingEnabled, ref int AutoBalancingEnabledConflict, ref double BalanceValue, ref int BalanceValueConflict, ref int GroupBalanceSelection, ref int GroupBalanceSelectionConflict, ref PlazaBalanceStatus BalanceStatus, ref int BalanceStatusConflict)
        {
            AutoBalancingEnabled = false;
            AutoBalancingEnabledConflict = 0;
            BalanceValue = 0.0;
            BalanceValueConflict = 0;
            GroupBalanceSelection = 0;
            GroupBalanceSelectionConflict = 0;
            BalanceStatus = PlazaBalanceStatus.plaBalanceStatusFail;
            BalanceStatusConflict = 0;
        }

        /// <summary>
        /// Reads the bridge calibration settings.
        /// </summary>
        /// <param name="InternalShuntUsed">if set to <c>true</c> [internal shunt used].</param>
        /// <param name="InternalShuntUsedConflict">The internal shunt used conflict.</param>
        /// <param name="ShuntValue">The shunt value.</param>
        /// <param name="ShuntValueConflict">The shunt value conflict.</param>
        /// <param name="CalibrationSource">The calibration source.</param>
        /// <param name="CalibrationSourceConflict">The calibration source conflict.</param>
        /// <param name="ShuntDeflection">The shunt deflection.</param>
        /// <param name="ShuntDeflectionConflict">The shunt deflection conflict.</param>
        /// <param name="ShuntAutoCalEnabled">if set to <c>true</c> [shunt automatic cal enabled].</param>
        /// <param name="AutoCalEnabledConflict">The automatic cal enabled conflict.</param>
        /// <param name="GroupCalSelection">The group cal selection.</param>
        /// <param name="GroupCalSelectionConflict">The group cal selection conflict.</param>
        /// <param name="CalibrationStatus">The calibration status.</param>
        /// <param name="CalibrationStatusConflict">The calibration status conflict.</param>
        protected override void ReadBridgeCalibrationSettings(ref bool InternalShuntUsed, ref int InternalShuntUsedConflict, ref double ShuntValue, ref int ShuntValueConflict, ref PlazaCalibrationSource CalibrationSource, ref int CalibrationSourceConflict, ref double ShuntDeflection, ref int ShuntDeflectionConflict, ref bool ShuntAutoCalEnabled, ref int AutoCalEnabledConflict, ref int GroupCalSelection, ref int GroupCalSelectionConflict, ref PlazaCalibrationStatus CalibrationStatus, ref int CalibrationStatusConflict)
        {
            InternalShuntUsed = false;
            InternalShuntUsedConflict = 0;
            ShuntValue = 0.0;
            ShuntValueConflict = 0;
            CalibrationSource = PlazaCalibrationSource.plaCalibrationSourceShunt;
            CalibrationSourceConflict = 0;
            ShuntDeflection = 0.0;
            ShuntDeflectionConflict = 0;
            ShuntAutoCalEnabled = false;
            AutoCalEnabledConflict = 0;
            GroupCalSelection = 0;
            GroupCalSelectionConflict = 0;
            CalibrationStatus = PlazaCalibrationStatus.plaCalibrationStatusFail;
            CalibrationStatusConflict = 0;
        }
        /// <summary>
        /// Reads the bridge setup settings.
        /// </summary>
        /// <param name="OverallSensitivity">The overall sensitivity.</param>
        /// <param name="OverallSensitivityConflict">The overall sensitivity conflict.</param>
        /// <param name="CompletionType">Type of the completion.</param>
        /// <param name="CompletionTypeConflict">The completion type conflict.</param>
        /// <param name="SetupMode">The setup mode.</param>
        /// <param name="SetupModeConflict">The setup mode conflict.</param>
        /// <param name="GaugeFactor">The gauge factor.</param>
        /// <param name="GaugeFactorConflict">The gauge factor conflict.</param>
        /// <param name="BridgeFactor">The bridge factor.</param>
        /// <param name="BridgeFactorConflict">The bridge factor conflict.</param>
        /// <param name="NominalValue">The nominal value.</param>
        /// <param name="NominalValueConflict">The nominal value conflict.</param>
        /// <param name="Sensitivity">The sensitivity.</param>
        /// <param name="SensitivityConflict">The sensitivity conflict.</param>
        /// <param name="SensorResistance">The sensor resistance.</param>
        /// <param name="SensorResistanceConflict">The sensor resistance conflict.</param>
        /// <param name="CompletionResistance">The completion resistance.</param>
        /// <param name="CompletionResistanceConflict">The completion resistance conflict.</param>
        /// <param name="ElasticModulusUsed">if set to <c>true</c> [elastic modulus used].</param>
        /// <param name="ElasticModulusUsedConflict">The elastic modulus used conflict.</param>
        /// <param name="ElasticModulus">The elastic modulus.</param>
        /// <param name="ElasticModulusConflict">The elastic modulus conflict.</param>
        /// <param name="NominalValueUnitsScaling">The nominal value units scaling.</param>
        /// <param name="NominalValueUnitsScalingConflict">The nominal value units scaling conflict.</param>
        protected override void ReadBridgeSetupSettings(ref double OverallSensitivity, ref int OverallSensitivityConflict, ref PlazaCompletionType CompletionType, ref int CompletionTypeConflict, ref PlazaBridgeSetupMode SetupMode, ref int SetupModeConflict, ref double GaugeFactor, ref int GaugeFactorConflict, ref double BridgeFactor, ref int BridgeFactorConflict, ref double NominalValue, ref int NominalValueConflict, ref double Sensitivity, ref int SensitivityConflict, ref double SensorResistance, ref int SensorResistanceConflict, ref double CompletionResistance, ref int CompletionResistanceConflict, ref bool ElasticModulusUsed, ref int ElasticModulusUsedConflict, ref double ElasticModulus, ref int ElasticModulusConflict, ref double NominalValueUnitsScaling, ref int NominalValueUnitsScalingConflict)
        {
            OverallSensitivity = 0.0;
            CompletionType = PlazaCompletionType.plaCompletionTypeFull;
            SetupMode = PlazaBridgeSetupMode.plaBridgeSetupModeQualitative;
            GaugeFactor = 0.0;
            BridgeFactor = 0.0;
            NominalValue = 0.0;
            Sensitivity = 0.0;
            SensorResistance = 0.0;
            CompletionResistance = 0.0;
            ElasticModulusUsed = false;
            ElasticModulus = 0.0;
            NominalValueUnitsScaling = 1.0;

            OverallSensitivityConflict = 0;
            CompletionTypeConflict = 0;
            SetupModeConflict = 0;
            GaugeFactorConflict = 0;
            BridgeFactorConflict = 0;
            NominalValueConflict = 0;
            SensitivityConflict = 0;
            SensorResistanceConflict = 0;
            CompletionResistanceConflict = 0;
            ElasticModulusUsedConflict = 0;
            ElasticModulusConflict = 0;
            NominalValueUnitsScalingConflict = 0;
        }

        /// <summary>
        /// Reads the common settings.
        /// </summary>
        /// <param name="settingsBlock">The settings block.</param>
        protected override void ReadCommonSettings(CommonChannelSettingsBlock settingsBlock)
        {
            settingsBlock.Mode.Value = PlazaScMode.plaScModeAnalog;
            settingsBlock.Mode.Conflict = 0;
            settingsBlock.SamplingEnabled.Value = settingsBlock.Enabled.Value = this.m_Channel.Enabled;
            settingsBlock.SamplingEnabled.Conflict = settingsBlock.Enabled.Conflict = 0;
            if (String.IsNullOrEmpty(this.m_Channel.Name))
            {
                settingsBlock.Name.Value = this.FormatPhysicalName();
            }
            else
            {
                settingsBlock.Name.Value = this.m_Channel.Name;
            }
            settingsBlock.Name.Conflict = 0;
            settingsBlock.SignalConditionerType.Value = 3;
            settingsBlock.SignalConditionerType.Conflict = 0;
        }

        /// <summary>
        /// Reads the coupling settings.
        /// </summary>
        /// <param name="InCoupling">The in coupling.</param>
        /// <param name="InCouplingConflict">The in coupling conflict.</param>
        /// <param name="SigCoupling">The sig coupling.</param>
        /// <param name="SigCouplingConflict">The sig coupling conflict.</param>
        /// <param name="MeasuringPeriod">The measuring period.</param>
        /// <param name="PeriodConflict">The period conflict.</param>
        /// <param name="ReferenceLevel">The reference level.</param>
        /// <param name="RefLevelConflict">The reference level conflict.</param>
        /// <param name="Impedance">The impedance.</param>
        /// <param name="ImpedanceConflict">The impedance conflict.</param>
        /// <param name="InputCapacityLow">The input capacity low.</param>
        /// <param name="InputCapacityLowConflict">The input capacity low conflict.</param>
        /// <param name="InputCapacityHigh">The input capacity high.</param>
        /// <param name="InputCapacityHighConflict">The input capacity high conflict.</param>
        protected override void ReadCouplingSettings(ref PlazaInputCoupling InCoupling, ref int InCouplingConflict, ref PlazaSignalCoupling SigCoupling, ref int SigCouplingConflict, ref double MeasuringPeriod, ref int PeriodConflict, ref double ReferenceLevel, ref int RefLevelConflict, ref double Impedance, ref int ImpedanceConflict, ref double InputCapacityLow, ref int InputCapacityLowConflict, ref double InputCapacityHigh, ref int InputCapacityHighConflict)
        {
            InCoupling = PlazaInputCoupling.plaCouplingDC;
            InCouplingConflict = 0;
            SigCoupling = PlazaSignalCoupling.plaSignalCouplingDirect;
            SigCouplingConflict = 0;
            MeasuringPeriod = 0.0;
            PeriodConflict = 0;
            ReferenceLevel = 0.0;
            RefLevelConflict = 0;
            Impedance = 0.0;
            ImpedanceConflict = 0;
        }

        /// <summary>
        /// Reads the excitation settings.
        /// </summary>
        /// <param name="Enable">if set to <c>true</c> [enable].</param>
        /// <param name="EnableConflict">The enable conflict.</param>
        /// <param name="Type">The type.</param>
        /// <param name="TypeConflict">The type conflict.</param>
        /// <param name="Voltage">The voltage.</param>
        /// <param name="VoltageConflict">The voltage conflict.</param>
        /// <param name="Current">The current.</param>
        /// <param name="CurrentConflict">The current conflict.</param>
        protected override void ReadExcitationSettings(ref bool Enable, ref int EnableConflict, ref PlazaExcitationType Type, ref int TypeConflict, ref double Voltage, ref int VoltageConflict, ref double Current, ref int CurrentConflict)
        {
            Enable = false;
            EnableConflict = 0;
            Type = PlazaExcitationType.plaExcitationDCVoltage;
            TypeConflict = 0;
            Voltage = 0.0;
            VoltageConflict = 0;
            Current = 0.0;
            CurrentConflict = 0;
        }

        /// <summary>
        /// Reads the filter settings.
        /// </summary>
        /// <param name="Type">The type.</param>
        /// <param name="TypeConflict">The type conflict.</param>
        /// <param name="Mode">The mode.</param>
        /// <param name="ModeConflict">The mode conflict.</param>
        /// <param name="TrackingRatio">The tracking ratio.</param>
        /// <param name="TrackingRatioConflict">The tracking ratio conflict.</param>
        /// <param name="Frequency">The frequency.</param>
        /// <param name="FrequencyConflict">The frequency conflict.</param>
        /// <param name="TrackingRatioLow">The tracking ratio low.</param>
        /// <param name="TrackingRatioLowConflict">The tracking ratio low conflict.</param>
        /// <param name="FrequencyLow">The frequency low.</param>
        /// <param name="FrequencyLowConflict">The frequency low conflict.</param>
        protected override void ReadFilterSettings(ref PlazaFilterType Type, ref int TypeConflict, ref PlazaFilterMode Mode, ref int ModeConflict, ref double TrackingRatio, ref int TrackingRatioConflict, ref double Frequency, ref int FrequencyConflict, ref double TrackingRatioLow, ref int TrackingRatioLowConflict, ref double FrequencyLow, ref int FrequencyLowConflict)
        {
            Type = PlazaFilterType.plaFilterType_8PoleBessel;
            TypeConflict = 0;
            Mode = PlazaFilterMode.plaFilterModeLP;
            ModeConflict = 0;
            TrackingRatio = 1.0;
            TrackingRatioConflict = 0;
            Frequency = 0.0;
            FrequencyConflict = 0;
            TrackingRatioLow = 1.0;
            TrackingRatioLowConflict = 0;
            FrequencyLow = 0.0;
            FrequencyLowConflict = 0;
        }

        /// <summary>
        /// Reads the input range settings.
        /// </summary>
        /// <param name="UpperValue">The upper value.</param>
        /// <param name="UpperValueConflict">The upper value conflict.</param>
        /// <param name="LowerValue">The lower value.</param>
        /// <param name="LowerValueConflict">The lower value conflict.</param>
        /// <param name="ActualUpperValue">The actual upper value.</param>
        /// <param name="ActualUpperValueConflict">The actual upper value conflict.</param>
        /// <param name="ActualLowerValue">The actual lower value.</param>
        /// <param name="ActualLowerValueConflict">The actual lower value conflict.</param>
        /// <param name="Span">The span.</param>
        /// <param name="SpanConflict">The span conflict.</param>
        /// <param name="Offset">The offset.</param>
        /// <param name="OffsetConflict">The offset conflict.</param>
        /// <param name="Gain">The gain.</param>
        /// <param name="GainConflict">The gain conflict.</param>
        /// <param name="VariableGain">if set to <c>true</c> [variable gain].</param>
        /// <param name="VariableGainConflict">The variable gain conflict.</param>
        protected override void ReadInputRangeSettings(ref double UpperValue, ref int UpperValueConflict, ref double LowerValue, ref int LowerValueConflict, ref double ActualUpperValue, ref int ActualUpperValueConflict, ref double ActualLowerValue, ref int ActualLowerValueConflict, ref double Span, ref int SpanConflict, ref double Offset, ref int OffsetConflict, ref double Gain, ref int GainConflict, ref bool VariableGain, ref int VariableGainConflict)
        {
            UpperValue = 100000.0;
            UpperValueConflict = 0;
            LowerValue = 0;
            LowerValueConflict = 0;
            ActualUpperValue = 100000.0;
            ActualUpperValueConflict = 0;
            ActualLowerValue = 0;
            ActualLowerValueConflict = 0;
            Span = UpperValue - LowerValue;
            SpanConflict = 0;
            Offset = 0;
            OffsetConflict = 0;
            Gain = 0;
            GainConflict = 0;
            VariableGain = false;
            VariableGainConflict = 0;
        }

        /// <summary>
        /// Reads the thermo couple settings.
        /// </summary>
        /// <param name="Type">The type.</param>
        /// <param name="TypeConflict">The type conflict.</param>
        /// <param name="Scale">The scale.</param>
        /// <param name="ScaleConflict">The scale conflict.</param>
        protected override void ReadThermoCoupleSettings(ref PlazaThermoCoupleType Type, ref int TypeConflict, ref PlazaThermoCoupleScale Scale, ref int ScaleConflict)
        {
            Type = PlazaThermoCoupleType.plaThermoCoupleType_E;
            TypeConflict = 0;
            Scale = PlazaThermoCoupleScale.plaThermoCoupleScale_DegreesC;
            ScaleConflict = 0;
        }

        /// <summary>
        /// Reads the user scaling settings.
        /// </summary>
        /// <param name="Multiplier">The multiplier.</param>
        /// <param name="MultiplierConflict">The multiplier conflict.</param>
        /// <param name="Offset">The offset.</param>
        /// <param name="OffsetConflict">The offset conflict.</param>
        /// <param name="UserUnits">The user units.</param>
        /// <param name="UserUnitsConflict">The user units conflict.</param>
        protected override void ReadUserScalingSettings(ref double Multiplier, ref int MultiplierConflict, ref double Offset, ref int OffsetConflict, ref string UserUnits, ref int UserUnitsConflict)
        {
            Multiplier = 1.0;
            MultiplierConflict = 0;
            Offset = 0.0;
            OffsetConflict = 1; // Read Only
            UserUnits = this.m_Signal.YUnit;
            UserUnitsConflict = 0;
        }

        /// <summary>
        /// Reads the test signal settings.
        /// </summary>
        /// <param name="Type">The type.</param>
        /// <param name="TypeConflict">The type conflict.</param>
        /// <param name="Mode">The mode.</param>
        /// <param name="ModeConflict">The mode conflict.</param>
        /// <param name="Frequency">The frequency.</param>
        /// <param name="FrequencyConflict">The frequency conflict.</param>
        /// <param name="Amplitude">The amplitude.</param>
        /// <param name="AmplitudeConflict">The amplitude conflict.</param>
        /// <param name="Offset">The offset.</param>
        /// <param name="OffsetConflict">The offset conflict.</param>
        protected override void ReadTestSignalSettings(ref PlazaTestSignalType Type, ref int TypeConflict, ref PlazaTestSignalMode Mode, ref int ModeConflict, ref double Frequency, ref int FrequencyConflict, ref double Amplitude, ref int AmplitudeConflict, ref double Offset, ref int OffsetConflict)
        {
        }

        /// <summary>
        /// Reads the trigger levels.
        /// </summary>
        /// <param name="TriggerMode">The trigger mode.</param>
        /// <param name="ModeConflict">The mode conflict.</param>
        /// <param name="PrimaryLevel">The primary level.</param>
        /// <param name="PrimaryLevelConflict">The primary level conflict.</param>
        /// <param name="SecondaryLevel">The secondary level.</param>
        /// <param name="SecondaryLevelConflict">The secondary level conflict.</param>
        /// <param name="Direction">The direction.</param>
        /// <param name="DirectionConflict">The direction conflict.</param>
        /// <param name="Hysteresis">The hysteresis.</param>
        /// <param name="HysteresisConflict">The hysteresis conflict.</param>
        /// <param name="DeltaTimeTriggerWindowEnabled">if set to <c>true</c> [delta time trigger window enabled].</param>
        /// <param name="DeltaTimeTriggerWindowEnabledConflict">The delta time trigger window enabled conflict.</param>
        /// <param name="DeltaTimeTriggerWindow">The delta time trigger window.</param>
        /// <param name="DeltaTimeTriggerWindowConflict">The delta time trigger window conflict.</param>
        /// <param name="ChannelSelect">The channel select.</param>
        /// <param name="ChannelSelectConflict">The channel select conflict.</param>
        protected override void ReadTriggerLevels(ref PlazaTriggerMode TriggerMode, ref int ModeConflict, ref double PrimaryLevel, ref int PrimaryLevelConflict, ref double SecondaryLevel, ref int SecondaryLevelConflict, ref PlazaTriggerDirection Direction, ref int DirectionConflict, ref double Hysteresis, ref int HysteresisConflict, ref bool DeltaTimeTriggerWindowEnabled, ref int DeltaTimeTriggerWindowEnabledConflict, ref double DeltaTimeTriggerWindow, ref int DeltaTimeTriggerWindowConflict, ref int ChannelSelect, ref int ChannelSelectConflict)
        {
        }

        /// <summary>
        /// Reads the sensor settings.
        /// </summary>
        /// <param name="Name">The name.</param>
        /// <param name="NameConflict">The name conflict.</param>
        /// <param name="SensorType">Type of the sensor.</param>
        /// <param name="SensorTypeConflict">The sensor type conflict.</param>
        /// <param name="SensorDataSource">The sensor data source.</param>
        /// <param name="SensorDataSourceConflict">The sensor data source conflict.</param>
        /// <param name="AutoDetectTEDS">if set to <c>true</c> [automatic detect teds].</param>
        /// <param name="AutoDetectTEDSConflict">The automatic detect teds conflict.</param>
        /// <param name="LinearizationType">Type of the linearization.</param>
        /// <param name="LinearizationTypeConflict">The linearization type conflict.</param>
        /// <param name="LinearizationData">The linearization data.</param>
        /// <param name="LinearizationDataConflict">The linearization data conflict.</param>
        /// <param name="sensorStatus">The sensor status.</param>
        /// <param name="sensorStatusConflict">The sensor status conflict.</param>
        protected override void ReadSensorSettings(ref string Name, ref int NameConflict, ref PlazaSensorType SensorType, ref int SensorTypeConflict, ref PlazaSensorDataSource SensorDataSource, ref int SensorDataSourceConflict, ref bool AutoDetectTEDS, ref int AutoDetectTEDSConflict, ref PlazaLinearizationType LinearizationType, ref int LinearizationTypeConflict, ref System.Array LinearizationData, ref int LinearizationDataConflict, ref PlazaSensorStatus sensorStatus, ref int sensorStatusConflict)
        {
            Name = string.Empty;
            NameConflict = 0;
            SensorType = PlazaSensorType.plaSensorTypeNotUsed;
            SensorTypeConflict = 0;
            SensorDataSource = PlazaSensorDataSource.plaSensorSourceManual;
            SensorDataSourceConflict = 0;
            AutoDetectTEDS = true;
            AutoDetectTEDSConflict = 0;
            LinearizationType = PlazaLinearizationType.plaLinearizationTypeOff;
            LinearizationTypeConflict = 0;
            LinearizationData = new double[0]; // Do not initialize directly! It's "readonly"
            LinearizationDataConflict = 0;
            sensorStatus = PlazaSensorStatus.plaSensorStatusNotUsed;
            sensorStatusConflict = 0;
        }

        /// <summary>
        /// Method that returns the adc converter bit width
        /// </summary>
        /// <returns>bit width of analog digital converter (0 if it is unknown)</returns>
        protected override int GetADCConverterBitWidth()
        {
            return 0;
        }

        /// <summary>
        /// Method that returns if a given double array setting is supported for the module. 
        /// It calls the virtual methods in order to get the information, which is overridden in different module implementations
        /// </summary>
        /// <param name="dblArrCaps">setting which shall be requested</param>
        /// <param name="Usage">out: if the setting is not supported, this is PlazaSettingUsage.plaSettingNotUsed, otherwise it is another</param>
        /// <param name="iLower">out: the lower bound value for the setting, only meaningful if the setting list is not supported</param>
        /// <param name="iUpper">out: the upper bound value for the setting, only meaningful if the setting list is not supported</param>
        /// <param name="iStepSize">out: the step size for the setting, default is 1 (step size between all legal values,
        ///                         e.g. a list is supported, so the value list must have the condition that all steps have 
        ///                         the same size and there are no gaps, e.g. 1 2 3 is legal, 1 2 4 is illegal (because of 
        ///                         the gap) and 1 3 5 is also illegal (only 1 is a valid step size)</param>
        /// <param name="iValueList">out: if list of allowed settings is supported, this is array of long with legal values</param>
        /// <param name="iValueUsageList">out: if list of allowed settings is supported, this is for each setting a status flag 
        ///                              (order as in "iValueList")</param>
        protected override void GetDoubleArrayCapabilities(AnalogChannel_DblArrCaps dblArrCaps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out int iStepSize, out int[] iValueList, out PlazaEntryEnabled[] iValueUsageList)
        {
            // all settings are not supported
            base.GetUnsupportedIntegerCapabilities(out Usage, out iLower, out iUpper, out iStepSize, out iValueList, out iValueUsageList);
        }
        /// <summary>
        /// Method that returns if a given integer setting is supported for the module. 
        /// It calls the virtual methods in order to get the information, which is overridden in different module implementations
        /// </summary>
        /// <param name="AnalogChannel_IntCaps">setting which shall be requested</param>
        /// <param name="Usage">out: if the setting is not supported, this is PlazaSettingUsage.plaSettingNotUsed, otherwise it is another</param>
        /// <param name="iLower">out: the lower bound value for the setting, only meaningful if the setting list is not supported</param>
        /// <param name="iUpper">out: the upper bound value for the setting, only meaningful if the setting list is not supported</param>
        /// <param name="iStepSize">out: the step size for the setting, default is 1 (step size between all legal values,
        ///                         e.g. a list is supported, so the value list must have the condition that all steps have 
        ///                         the same size and there are no gaps, e.g. 1 2 3 is legal, 1 2 4 is illegal (because of 
        ///                         the gap) and 1 3 5 is also illegal (only 1 is a valid step size)</param>
        /// <param name="iValueList">out: if list of allowed settings is supported, this is array of long with legal values</param>
        /// <param name="iValueUsageList">out: if list of allowed settings is supported, this is for each setting a status flag 
        ///                              (order as in "iValueList")</param>
        protected override void GetIntegerCapabilities(AnalogChannel_IntCaps AnalogChannel_IntCaps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out int iStepSize, out int[] iValueList, out PlazaEntryEnabled[] iValueUsageList)
        {
            // all settings are not supported by default
            base.GetUnsupportedIntegerCapabilities(out Usage, out iLower, out iUpper, out iStepSize, out iValueList, out iValueUsageList);

            switch (AnalogChannel_IntCaps)
            {
                case AnalogChannel_IntCaps.ADU_BITS:
                    Usage = PlazaSettingUsage.plaSettingAlwaysEnabled;
                    iLower = int.MinValue;
                    iUpper = int.MaxValue;
                    iStepSize = 1;
                    iValueList = null;
                    iValueUsageList = null;
                    break;
            }
        }

        /// <summary>
        /// Method that returns if a given double setting is supported for the module. 
        /// It calls the virtual methods in order to get the information, which is overridden in different module implementations
        /// </summary>
        /// <param name="dblCaps">setting which shall be requested</param>
        /// <param name="Usage">out: if the setting is not supported, this is PlazaSettingUsage.plaSettingNotUsed, otherwise it is another</param>
        /// <param name="dLower">out: the lower bound value for the setting, only meaningful if the setting list is not supported</param>
        /// <param name="dUpper">out: the upper bound value for the setting, only meaningful if the setting list is not supported</param>
        /// <param name="dStepSize">out: the step size for the setting, default is 1 (step size between all legal values,
        ///                         e.g. a list is supported, so the value list must have the condition that all steps have 
        ///                         the same size and there are no gaps, e.g. 1 2 3 is legal, 1 2 4 is illegal (because of 
        ///                         the gap) and 1 3 5 is also illegal (only 1 is a valid step size)</param>
        /// <param name="dValueList">out: if list of allowed settings is supported, this is array of double with legal values</param>
        /// <param name="dValueUsageList">out: if list of allowed settings is supported, this is for each setting a status flag 
        ///                              (order as in "dValueList")</param>
        protected override void GetDoubleCapabilities(AnalogChannel_DoubleCaps dblCaps, out PlazaSettingUsage Usage, out double dLower, out double dUpper, out double dStepSize, out double[] dValueList, out PlazaEntryEnabled[] dValueUsageList)
        {
            // all settings are not supported
            base.GetUnsupportedDoubleCapabilities(out Usage, out dLower, out dUpper, out dStepSize, out dValueList, out dValueUsageList);
        }

        /// <summary>
        /// Method that returns if a given string setting is supported for the module. 
        /// It calls the virtual methods in order to get the information, which is overridden in different module implementations
        /// </summary>
        /// <param name="strCaps">setting which shall be requested</param>
        /// <param name="Usage">out: if the setting is not supported, this is PlazaSettingUsage.plaSettingNotUsed, otherwise it is another</param>
        /// <param name="iLower">out: the lower bound value for the setting, only meaningful if the setting list is not supported</param>
        /// <param name="iUpper">out: the upper bound value for the setting, only meaningful if the setting list is not supported</param>
        /// <param name="strValueList">out: if list of allowed settings is supported, this is array of string with legal values</param>
        /// <param name="strValueUsageList">out: if list of allowed settings is supported, this is for each setting a status flag 
        ///                              (order as in "strValueList")</param>
        protected override void GetStringCapabilities(AnalogChannel_StringCaps strCaps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out string[] strValueList, out PlazaEntryEnabled[] strValueUsageList)
        {
            // all settings are not supported
            base.GetUnsupportedStringCapabilities(out Usage, out iLower, out iUpper, out strValueList, out strValueUsageList);
        }

        /// <summary>
        /// Method that returns if a given bool setting is supported for the module. 
        /// It calls the virtual methods in order to get the information, which is overridden in different module implementations
        /// </summary>
        /// <param name="boolCaps">setting which shall be requested</param>
        /// <param name="Usage">out: if the setting is not supported, this is PlazaSettingUsage.plaSettingNotUsed, otherwise it is another</param>
        /// <param name="bValueList">out: if list of allowed settings is supported, this is array of bool with legal values</param>
        /// <param name="bValueUsageList">out: if list of allowed settings is supported, this is for each setting a status flag 
        ///                              (order as in "bValueList")</param>
        protected override void GetBooleanCapabilities(AnalogChannel_BooleanCaps boolCaps, out PlazaSettingUsage Usage, out bool[] bValueList, out PlazaEntryEnabled[] bValueUsageList)
        {
            // all settings are not supported
            base.GetUnsupportedBooleanCapabilities(out Usage, out bValueList, out bValueUsageList);
        }

        /// <summary>
        /// Subscribes to monitor data internal.
        /// </summary>
        /// <param name="MMPairsPerBuffer">The mm pairs per buffer.</param>
        /// <param name="TimePerBuffer">The time per buffer.</param>
        /// <param name="TgMode">The tg mode.</param>
        /// <param name="TimeShift">The time shift.</param>
        /// <param name="MonitorMode">The monitor mode.</param>
        /// <param name="ReductionFactor">The reduction factor.</param>
        /// <returns></returns>
        protected override MonitorDataBase SubscribeMonitorDataInternal(int MMPairsPerBuffer, double TimePerBuffer, PlazaMoniTgMode TgMode, double TimeShift, PlazaMoniDataMode MonitorMode, int ReductionFactor)
        {
            if (MonitorMode == PlazaMoniDataMode.plaModeStandardSampleData)
            {
                return new MonitorData(this, MMPairsPerBuffer, TimePerBuffer, TgMode, TimeShift, MonitorMode, ReductionFactor);
            }
            else
            {
                return null;
            }             
        }

        /// <summary>
        /// Polls the internal.
        /// </summary>
        protected override void PollInternal()
        {
        }

        /// <summary>
        /// Format Physical Name
        /// 
        /// Create the physical name of the channel based on its logical assignment e.g. A2 for 
        /// channel 2 on recorder A
        /// </summary>
        /// <returns>physical name e.g "Ch A2"</returns>
        protected virtual string FormatPhysicalName()
        {
            return "Ch " + char.ConvertFromUtf32((int)System.Convert.ToUInt32('A') + this.m_RecorderIndex) + string.Format("{0:D1}", this.GetIndex());
        }

        /// <summary>
        /// Gets the sample rate.
        /// </summary>
        /// <param name="bHighRate">if set to <c>true</c> [high rate].</param>
        /// <returns></returns>
        internal double GetSampleRate(bool bHighRate)
        {
            return this.m_Signal.Samplerate;
 
        }

        /// <summary>
        /// Prepares the acquisition.
        /// </summary>
        internal virtual void PrepareAcquisition()
        {
            StartAcquisitionTimeStamp = double.NaN;
            m_bFirstAsyncSampleReceived = false;
            double sampleRate = this.GetSampleRate(true);
            this.m_dSampleInterval = 1 / sampleRate;
            this.m_Signal.AddToMeasurement();
        }


        /// <summary>
        /// Stops the acquisition.
        /// </summary>
        internal void StopAcquisition()
        {
            this.m_Signal.RemoveFromMeasurement();
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns></returns>
        internal DataBlock[] GetData()
        {
            DataBlock[] result;
            if (this.ChannelType == PNRFRecordingWriter.RWChannelType.RWCT_ASYNC)
            {
                result = this.GetLastAsyncData();
                return result;
            }
            else
            {
                result = this.GetLastSyncData();
                return result;
            }

        }

        /// <summary>
        /// Gets the last sync data.
        /// </summary>
        /// <returns></returns>
        private SyncDataBlock[] GetLastSyncData()
        {
            SyncDataBlock[] result = null;
            double StartTime;
            double EndTime;
            int SampleCount = 0;
            double[] data = null;
            this.GetLastSyncData(out StartTime, out EndTime, out SampleCount, out data);
            if (SampleCount <= 0)
            {
                return result;
            }

            if (Double.IsNaN(StartTime) || Double.IsNaN(EndTime)) return result;
            if (Double.IsNaN(StartAcquisitionTimeStamp))
            {
                // First interval - use the DataChanged start time
                StartAcquisitionTimeStamp = WCommonApiFactory.Instance.CommonApiEnvironment.StartTime;
            }

            //
            // ok, we've got good data...create and fill in a datablock
            //

            double correctedStartTime = StartTime;
            double dblEndTime = EndTime;
            DateTime dtUTCTime = ConvertRelativeTimeToUTCDateTime(StartTime + StartAcquisitionTimeStamp);
            SyncDataBlock dataBlock = new SyncDataBlock(this.Index, correctedStartTime, dblEndTime, m_dSampleInterval, dtUTCTime);
            dataBlock.SetData(data);
            result = TimeJumpHandler.CheckForTimeJumpsWithinBlock(dataBlock);
            return result;

        }

        /// <summary> Holds the GA mode 1 - triggered - start acquisition time stamp</summary>
        /// <value>
        /// The start acquisition time stamp.
        /// </value>
        protected double StartAcquisitionTimeStamp { get; set; }

        /// <summary>
        /// Gets the last sync data.
        /// </summary>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <param name="SampleCount">The sample count.</param>
        /// <param name="data">The data.</param>
        private void GetLastSyncData(out double StartTime, out double EndTime, out int SampleCount, out double[] data)
        {
            StartTime = double.NaN;
            EndTime = double.NaN;
            SampleCount = -1;
            data = null;
            IMeasurementValues measVal = this.m_Signal.GetValues();
            if (measVal == null)
            {
                // if we don't have values, then we don't have a valid time, and
                // nothing to return to the driver for the channel.
                return;
            }

            // Overrun flag isn't checked or acted upon
            bool overrunOccurred = measVal.OverrunOccured;
            if (measVal.Count <= 0)
            {
                return;
            }

            StartTime = measVal.StartTime;
            EndTime = measVal.EndTime;

            // ensure that the times are close
            double dStartPlusCount = StartTime + (((int)(measVal.Count - 1)) * m_dSampleInterval);
            percLib32.PERC_ASSERT_INFO(Math.Abs(EndTime - dStartPlusCount) < m_dSampleInterval / 2, "");
            
            SampleCount = measVal.Count;

            data = measVal.Values; 

        }

        /// <summary>
        /// Gets the last async data.
        /// </summary>
        /// <returns></returns>
        private AsyncDataBlock[] GetLastAsyncData()
        {
            AsyncDataBlock[] result = null;

            IMeasurementValues measVal = this.m_Signal.GetValues();
            if (measVal == null)
            {
                // if we don't have values, then we don't have a valid time, and
                // nothing to return to the driver for the channel.
                return result;
            }

            // Overrun flag isn't checked or acted upon
            bool overrunOccurred = measVal.OverrunOccured;

            if (measVal.Count <= 0)
            {
                return result;
            }


            //
            // ok, we've got good sample data...create and fill in a datablock instance
            //
            double dblAbsStartTime = measVal.StartTime;
            double dblAbsEndTime = measVal.EndTime;

            // Work out start time

            // We go to great lengths to ensure that the datachanged start time and the datachanged collection timestamps have the same time basis, but the
            // measurement values timestamps have a relative epoch, so setting the StartAcquisitionTimestamp ensures that all the timestamps
            // are relative to the same epoch.
            if (double.IsNaN(StartAcquisitionTimeStamp))
            {
                // First interval - use the DataChanged start time 
                StartAcquisitionTimeStamp = WCommonApiFactory.Instance.CommonApiEnvironment.StartTime;
            }
            else
            {
                if (!m_bFirstAsyncSampleReceived)
                {
                    m_bFirstAsyncSampleReceived = true;
                }
            }
            double[] dataTimestamps = measVal.GetCorrectedTimestamps(StartAcquisitionTimeStamp);

            // API TimeStamps are relative to an epoch.  Before returning the data to
            // the controller, convert the time to be relative to the controller's
            // recording start-time, so the controller gets timestamps as expected.

            double correctedStartTime = dblAbsStartTime - StartAcquisitionTimeStamp;
            double dblEndTime = dblAbsEndTime - StartAcquisitionTimeStamp;
            DateTime dtUTCTime = ConvertRelativeTimeToUTCDateTime(dblAbsStartTime);
            AsyncDataBlock dataBlock = new AsyncDataBlock(this.Index, correctedStartTime, dblEndTime, m_dSampleInterval, dtUTCTime);
            dataBlock.SetData(measVal.Values, dataTimestamps);
            result = new AsyncDataBlock[1] { dataBlock };
            return result;
        }

        /// <summary>
        /// date time for relative epoch.
        /// </summary>
        private static DateTime s_dtRelative = new DateTime(2000, 1, 1, 0, 0, 0, 0, new System.Globalization.GregorianCalendar(), DateTimeKind.Utc);

        /// <summary>
        /// Converts the relative time to UTC date time.
        /// </summary>
        /// <param name="relativeTime">The relative time.</param>
        /// <returns></returns>
        private static DateTime ConvertRelativeTimeToUTCDateTime(double relativeTime)
        {
            return s_dtRelative.AddSeconds(relativeTime);
        }

        /// <summary>
        /// Converts the UTC date time to relative time.
        /// </summary>
        /// <param name="utcTime">The UTC time.</param>
        /// <returns></returns>
        private static double ConvertUTCDateTimeToRelativeTime(DateTime utcTime)
        {
            return  (utcTime - s_dtRelative).TotalSeconds;
        }

    }
}
