/*
 * Exposes a mainframe's connectors to the Perception host as COM-visible recorders. Each recorder
 * fetches its connector from the mainframe by index and builds one channel per connector channel
 * through a factory that the subclass chooses. It then answers the host's settings, capability and
 * acquisition calls. Most settings reads return fixed defaults with every conflict flag cleared,
 * while the timebase and sweep values come from the first channel's sample rates. Activation
 * prepares the enabled channels, polling GetDataBlocks merges their blocks and warns once after
 * repeated empty polls, and stopping a recording stops the enabled channels again.
 */
using System;
using System.Linq;
using Perception.Common;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Driver.Base;
using Perception.Driver.CommonApi.HWNodes.Channel;
using Perception.Driver.CommonApi.HWNodes.Mainframe;

namespace Perception.Driver.CommonApi.HWNodes.Recorder
{
    /// <summary>
    /// COM clients see this class only through its base interfaces, because no class interface is
    /// generated, and they receive recorder events through the _IDrvCtrlRecorderEvents source
    /// interface. The class only decides which channel type the base constructor creates.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComSourceInterfaces(typeof(PerceptionDriver._IDrvCtrlRecorderEvents))]
    public class DrvRecorder_Privalix : DrvRecorder
    {
        public DrvRecorder_Privalix(DrvMainframe mainframeBase, int recorderIndex) : base(mainframeBase, recorderIndex) { }

        /// <summary>
        /// Runs from the base constructor before this class's constructor body, so it can rely only
        /// on state the base has already set, such as this recorder's index and connector.
        /// </summary>
        protected override DrvChannel CreateChannel(int channelIndex)
        {
            return new DrvChannel_Privalix(this, channelIndex);
        }
    }

    /// <summary>
    /// Same COM exposure as the class above, and it is left out of coverage measurement. Only the
    /// channel type it creates differs.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComSourceInterfaces(typeof(PerceptionDriver._IDrvCtrlRecorderEvents))]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class DrvRecorder_MX1609 : DrvRecorder
    {
        public DrvRecorder_MX1609(DrvMainframe mainframeBase, int recorderIndex) : base(mainframeBase, recorderIndex) { }

        /// <summary>
        /// Called from the base constructor once per connector channel, with indices 0 to count
        /// minus 1.
        /// </summary>
        protected override DrvChannel CreateChannel(int channelIndex)
        {
            return new DrvChannel_MX1609(this, channelIndex);
        }
    }

    /// <summary>
    /// Same COM exposure and coverage exclusion as the previous class. Only the channel type
    /// differs.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComSourceInterfaces(typeof(PerceptionDriver._IDrvCtrlRecorderEvents))]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class DrvRecorder_MX471 : DrvRecorder
    {
        public DrvRecorder_MX471(DrvMainframe mainframeBase, int recorderIndex) : base(mainframeBase, recorderIndex) { }

        /// <summary>
        /// Called from the base constructor once per connector channel, like the other factories.
        /// </summary>
        protected override DrvChannel CreateChannel(int channelIndex)
        {
            return new DrvChannel_MX471(this, channelIndex);
        }
    }

    /// <summary>
    /// Holds the behaviour shared by every recorder kind. A subclass supplies only CreateChannel,
    /// and it may override GetChannelCount.
    /// </summary>
    public abstract class DrvRecorder : RecorderBase
    {
        /// <summary>
        /// The order of the steps matters. GetConnector reads m_DrvMainframe and m_Index, so both
        /// are set first. The default GetChannelCount reads m_Connector, so the connector is
        /// fetched before the channel loop.
        /// </summary>
        public DrvRecorder(DrvMainframe mainframeBase, int recorderIndex) : base(mainframeBase)
        {
            m_DrvMainframe = mainframeBase;
            m_Index = recorderIndex;
            // The name letter is the Unicode code point 65 plus the index, so index 0 gives
            // "Recorder A" and index 2 gives "Recorder C".
            m_RecorderName = "Recorder " + char.ConvertFromUtf32(65 + recorderIndex);
            m_Connector = GetConnector();

            int channelCount = GetChannelCount();
            for (int i = 0; i < channelCount; i++)
            {
                // CreateChannel is a virtual call made during construction, so an override runs
                // before its own class's constructor body has executed.
                m_Channels.Add(CreateChannel(i));
            }
        }

        /// <summary>
        /// Must return the channel wrapper for the given index. The returned object is stored in
        /// m_Channels in index order.
        /// </summary>
        protected abstract DrvChannel CreateChannel(int channelIndex);

        /// <summary>
        /// By default the count equals the connector's channel count. An override can report a
        /// different number of channels to create.
        /// </summary>
        protected virtual int GetChannelCount()
        {
            return m_Connector.ChannelCount;
        }


        private IConnector GetConnector()
        {
            return m_DrvMainframe.GetConnector(m_Index);
        }

        /// <summary>
        /// Reads the raw channel from the connector's list rather than from m_Channels. The index
        /// must be valid for Channels.
        /// </summary>
        internal IChannel GetChannel(int channelIndex)
        {
            return m_Connector.Channels[channelIndex];
        }

        public int GetIndex()
        {
            return m_Index;
        }

        /// <summary>
        /// Only the name, its conflict flag and the sample width are written. GroupName, Enabled
        /// and the other ref arguments keep whatever values the caller passed in.
        /// </summary>
        protected override void ReadCommonSettingsEx(ref string Name, ref int NameConflict, ref string GroupName, ref int GroupNameConflict, ref bool Enabled, ref int EnabledConflict, ref PerceptionDriver.PlazaSampleWidth SampleWidth, ref int SampleWidthConflict)
        {
            Name = m_RecorderName;
            NameConflict = 0;

            SampleWidth = PerceptionDriver.PlazaSampleWidth.PlazaSampleWidth_Double;
        }

        /// <summary>
        /// No serial number is reported. Type and software version are taken from the mainframe, so
        /// every recorder on one mainframe reports the same values.
        /// </summary>
        protected override void ReadInfoSettings(ref string PhysicalName, ref int PhysicalNameConflict, ref string SerialNumber, ref int SerialNumberConflict, ref string Type, ref int TypeConflict, ref string SoftwareVersion, ref int SoftwareVersionConflict)
        {
            PhysicalName = m_RecorderName;
            PhysicalNameConflict = 0;

            SerialNumber = String.Empty;
            SerialNumberConflict = 0;

            Type = m_DrvMainframe.ModuleType;
            TypeConflict = 0;

            SoftwareVersion = m_DrvMainframe.FirmwareVersion;
            SoftwareVersionConflict = 0;
        }

        /// <summary>
        /// Storage mode follows the GUI mode. Scope maps to scope storage, user-defined playback to
        /// single, and both user-defined and triggered recording to continuous. Record and any
        /// unlisted mode fall to triggered.
        /// </summary>
        protected override void ReadStorageSettings(ref PerceptionDriver.PlazaStorageMode StorageMode, ref int StorageModeConflict, ref PerceptionDriver.PlazaRecordingMode RecordingMode, ref int RecordingModeConflict, ref double RecordingTimeHistory, ref int RecordingTimeHistoryConflict, ref double PostTriggerRecordingTime, ref int PostTriggerRecordingTimeConflict)
        {
            switch (UserMode)
            {
                case PerceptionDriver.PlazaGuiMode.PlazaGuiMode_Scope:
                    StorageMode = PerceptionDriver.PlazaStorageMode.PlazaStorageMode_Scope;
                    break;
                case PerceptionDriver.PlazaGuiMode.PlazaGuiMode_PlaybackUserDefined:
                    StorageMode = PerceptionDriver.PlazaStorageMode.PlazaStorageMode_Single;
                    break;
                case PerceptionDriver.PlazaGuiMode.PlazaGuiMode_RecordUserDefined:
                case PerceptionDriver.PlazaGuiMode.PlazaGuiMode_RecordTriggered:
                    StorageMode = PerceptionDriver.PlazaStorageMode.PlazaStorageMode_Continuous;
                    break;

                case PerceptionDriver.PlazaGuiMode.PlazaGuiMode_Record:
                default:
                    StorageMode = PerceptionDriver.PlazaStorageMode.PlazaStorageMode_Triggered;
                    break;
            }

            // Recording is reported off whatever the mode. The history and post-trigger times are
            // fixed values that do not depend on the mode.
            RecordingMode = PerceptionDriver.PlazaRecordingMode.PlazaRecordingMode_Off;
            RecordingTimeHistory = 10;
            PostTriggerRecordingTime = 2;

            StorageModeConflict = 0;
            RecordingModeConflict = 0;
            RecordingTimeHistoryConflict = 0;
            PostTriggerRecordingTimeConflict = 0;
        }

        /// <summary>
        /// Derives sweep lengths from the timebase, so it calls ReadTimebaseSettings first, using
        /// local variables, to get the channel sample rates.
        /// </summary>
        protected override void ReadSweepSettings(ref int SweepLength, ref int LengthConflict, ref double TriggerPosition, ref int PositionConflict, ref double Delay, ref int DelayConflict, ref PerceptionDriver.PlazaSweepMode Mode, ref int ModeConflict, ref bool SweepCountEnabled, ref int SweepCountEnabledConflict, ref int SweepCount, ref int SweepCountConflict, ref int SlowSweepLength, ref int SlowLengthConflict, ref double SlowTriggerPosition, ref int SlowPositionConflict, ref bool SweepStretchEnabled, ref int SweepStretchEnabledConflict)
        {
            var gui_mode = UserMode;
            double highSamplingFrequency = 0, lowSamplingFrequency = 0;
            int highSamplingFreqConflict = 0, lowSamplingFreqConflict = 0;
            PerceptionDriver.PlazaClockSource clkSource = 0;
            int clkSourceConflict = 0, extDivider = 1, extDividerConflict = 0;

            // The clock source and divider results are read here but are not used further in this
            // method.
            ReadTimebaseSettings(ref highSamplingFrequency, ref highSamplingFreqConflict, ref lowSamplingFrequency, ref lowSamplingFreqConflict, ref clkSource, ref clkSourceConflict, ref extDivider, ref extDividerConflict);

            // Scope mode uses a window of 0.05 of the rate and other modes use 0.5. At the default
            // 1000 Hz that gives 50 or 500 samples. At 20000 Hz it gives 1000 or 10000, with any
            // fraction truncated by the int cast.
            if (gui_mode == PerceptionDriver.PlazaGuiMode.PlazaGuiMode_Scope)
            {
                SweepLength = (int)(0.05 * highSamplingFrequency);
            }
            else
            {
                SweepLength = (int)(0.5 * highSamplingFrequency);
            }
            TriggerPosition = 20;
            Delay = 0;
            Mode = PerceptionDriver.PlazaSweepMode.PlazaSweepMode_On;

            // Only triggered recording and user-defined playback report a sweep count of 5 with
            // counting enabled. Every other mode reports a single sweep with counting off.
            if (gui_mode == PerceptionDriver.PlazaGuiMode.PlazaGuiMode_RecordTriggered || gui_mode == PerceptionDriver.PlazaGuiMode.PlazaGuiMode_PlaybackUserDefined)
            {
                SweepCount = 5;
                SweepCountEnabled = true;
            }
            else
            {
                SweepCount = 1;
                SweepCountEnabled = false;
            }

            // The slow sweep always uses the 0.5 factor on the low rate, whatever the GUI mode.
            SlowSweepLength = (int)(0.5 * lowSamplingFrequency);
            SlowTriggerPosition = 20;
            SweepStretchEnabled = false;

            LengthConflict = 0;
            PositionConflict = 0;
            DelayConflict = 0;
            ModeConflict = 0;
            SweepCountEnabledConflict = 0;
            SweepCountConflict = 0;
            SlowLengthConflict = 0;
            SlowPositionConflict = 0;
            SweepStretchEnabledConflict = 0;
        }

        /// <summary>
        /// Writes defaults first so that a recorder with no channels still reports 1000 Hz for both
        /// rates, internal clock value 0 and divider 1.
        /// </summary>
        protected override void ReadTimebaseSettings(ref double HighSamplingFrequency, ref int HighSamplingFrequencyConflict, ref double LowSamplingFrequency, ref int LowSamplingFrequencyConflict, ref PerceptionDriver.PlazaClockSource ClkSource, ref int ClkSourceConflict, ref int ExternalClockDivider, ref int ExternalClockDividerConflict)
        {
            HighSamplingFrequency = 1000;
            HighSamplingFrequencyConflict = 0;
            LowSamplingFrequency = 1000;
            LowSamplingFrequencyConflict = 0;
            ClkSource = 0;
            ClkSourceConflict = 0;
            ExternalClockDivider = 1;
            ExternalClockDividerConflict = 0;

            if (m_Channels.Count < 1)
            {
                return;
            }

            // Only the first channel is queried. The true argument asks for the high sampling
            // frequency and false for the low one, and other channels' rates are not consulted.
            var ch = m_Channels[0] as DrvChannel;
            HighSamplingFrequency = ch.GetSampleRate (true);
            LowSamplingFrequency = ch.GetSampleRate (false);
        }

        /// <summary>
        /// All three trigger bus modes and the master/slave mode are reported as 0, and every
        /// trigger and alarm flag is off, with no conflicts.
        /// </summary>
        protected override void ReadTriggerBusSettings(ref PerceptionDriver.PlazaTriggerBusMode MasterSlaveBusMode, ref int MasterSlaveBusModeConflict, ref PerceptionDriver.PlazaTriggerBusMode TriggerBus1Mode, ref int TriggerBus1ModeConflict, ref PerceptionDriver.PlazaTriggerBusMode TriggerBus2Mode, ref int TriggerBus2ModeConflict, ref PerceptionDriver.PlazaTriggerBusMode TriggerBus3Mode, ref int TriggerBus3ModeConflict, ref bool ExternalTriggerInEnabled, ref int ExternalTriggerInModeConflict, ref bool ExternalTriggerOutEnabled, ref int ExternalTriggerOutEnabledConflict, ref bool AutoTriggerEnabled, ref int AutoTriggerEnabledConflict, ref bool AlarmOutEnabled, ref int AlarmOutEnabledConflict)
        {
            MasterSlaveBusMode = 0;
            MasterSlaveBusModeConflict = 0;
            TriggerBus1Mode = 0;
            TriggerBus1ModeConflict = 0;
            TriggerBus2Mode = 0;
            TriggerBus2ModeConflict = 0;
            TriggerBus3Mode = 0;
            TriggerBus3ModeConflict = 0;
            ExternalTriggerInEnabled = false;
            ExternalTriggerInModeConflict = 0;
            ExternalTriggerOutEnabled = false;
            ExternalTriggerOutEnabledConflict = 0;
            AutoTriggerEnabled = false;
            AutoTriggerEnabledConflict = 0;
            AlarmOutEnabled = false;
            AlarmOutEnabledConflict = 0;
        }

        /// <summary>
        /// No stored calibration data is read. Both dates are the current local time at the moment
        /// of the call, so repeated reads return different values, and both lab names are empty.
        /// </summary>
        protected override void ReadCalibrationInfo(ref DateTime CalibrationDate, ref int CalibrationDateConflict, ref DateTime VerificationDate, ref int VerificationDateConflict, ref string CalibrationLab, ref int CalibrationLabConflict, ref string VerificationLab, ref int VerificationLabConflict)
        {
            DateTime now = DateTime.Now;
            CalibrationDate = now;
            CalibrationDateConflict = 0;
            VerificationDate = now;
            VerificationDateConflict = 0;
            CalibrationLab = String.Empty;
            CalibrationLabConflict = 0;
            VerificationLab = String.Empty;
            VerificationLabConflict = 0;
        }

        /// <summary>
        /// Maps each integer setting to a Capabilities object. Slow sweep length and slow trigger
        /// position share the objects used by their normal counterparts.
        /// </summary>
        protected override void GetIntegerCapabilities(Recorder_IntCaps caps, out PerceptionDriver.PlazaSettingUsage Usage, out int iLower, out int iUpper, out int iStepSize, out int[] iValueList, out PerceptionDriver.PlazaEntryEnabled[] iValueUsageList)
        {
            Capabilities cap = null;
            switch (caps)
            {
                case Recorder_IntCaps.Recorder_Int_TriggerPosition:
                    cap = GetTriggerPositionCapabilities();
                    break;
                case Recorder_IntCaps.Recorder_Int_SweepLength:
                    cap = GetSweepLengthCapabilities();
                    break;
                case Recorder_IntCaps.Recorder_Int_SweepCount:
                    cap = GetSweepCountCapabilities();
                    break;
                case Recorder_IntCaps.Recorder_Int_SweepMode:
                    cap = GetSweepModeCapabilities();
                    break;

                case Recorder_IntCaps.Recorder_Int_StorageMode:
                    cap = GetStorageModeCapabilities();
                    break;

                case Recorder_IntCaps.Recorder_Int_RecordingMode:
                    cap = GetRecordingModeCapabilities();
                    break;

                case Recorder_IntCaps.Recorder_Int_SlowSweepLength:
                    cap = GetSweepLengthCapabilities();
                    break;
                case Recorder_IntCaps.Recorder_Int_SlowTriggerPosition:
                    cap = GetTriggerPositionCapabilities();
                    break;
            }

            PerceptionDriver.PlazaSettingType type;
            PerceptionDriver.PlazaEntryType etype;

            // Any setting without a case, or whose getter returns null, is reported through the
            // base's unsupported defaults. The setting and entry types returned by GetCapabilities
            // are discarded.
            if (cap != null)
            {
                cap.GetCapabilities(out type, out Usage, out iLower, out iUpper, out iStepSize, out etype, out iValueList, out iValueUsageList);
            }
            else
            {
                GetUnsupportedIntegerCapabilities(out Usage, out iLower, out iUpper, out iStepSize, out iValueList, out iValueUsageList);
            }
        }

        /// <summary>
        /// These fields are static, so one value per setting is shared by every recorder instance
        /// of every subclass.
        /// </summary>
        private static Capabilities _sRecordingModeCapabilities = null;
        private Capabilities GetRecordingModeCapabilities()
        {
            return _sRecordingModeCapabilities;
        }

        private static Capabilities _sStorageModeCapabilities = null;
        private Capabilities GetStorageModeCapabilities()
        {
            return _sStorageModeCapabilities;
        }

        private static Capabilities _sSweepCountCapabilities = null;
        private Capabilities GetSweepCountCapabilities()
        {
            return _sSweepCountCapabilities;
        }

        private static Capabilities _sSweepLengthCapabilities = null;
        private Capabilities GetSweepLengthCapabilities()
        {
            return _sSweepLengthCapabilities;
        }

        private static Capabilities _sTriggerPositionCapabilities = null;
        private Capabilities GetTriggerPositionCapabilities()
        {
            return _sTriggerPositionCapabilities;
        }

        private static Capabilities _sSweepModeCapabilities = null;
        private Capabilities GetSweepModeCapabilities()
        {
            return _sSweepModeCapabilities;
        }

        /// <summary>
        /// Starts from the base's unsupported values so that any setting without a case below keeps
        /// them. Each case then overwrites only the fields it needs.
        /// </summary>
        protected override void GetDoubleCapabilities(Recorder_DoubleCaps dblCaps, out PerceptionDriver.PlazaSettingUsage Usage, out double dLower, out double dUpper, out double dStepSize, out double[] dValueList, out PerceptionDriver.PlazaEntryEnabled[] dValueUsageList)
        {
            GetUnsupportedDoubleCapabilities(out Usage, out dLower, out dUpper, out dStepSize, out dValueList, out dValueUsageList);

            switch (dblCaps)
            {
                // low and high sampling freq
                case Recorder_DoubleCaps.Recorder_Double_HighSamplingFrequency:
                case Recorder_DoubleCaps.Recorder_Double_LowSamplingFrequency:
                    // Both sampling frequencies can be set but not overridden, anywhere from 0 to
                    // 1,000,000 in steps of 1. Their single list entry, 1000, is marked off.
                    Usage = PerceptionDriver.PlazaSettingUsage.PlazaSettingUsage_SettableNotOverridable;
                    dLower = 0.0;
                    dUpper = 1000000;
                    dStepSize = 1.0;
                    dValueList = new double[] { 1000 };
                    dValueUsageList = new PerceptionDriver.PlazaEntryEnabled[] { PerceptionDriver.PlazaEntryEnabled.PlazaEntryEnabled_Off };
                    break;

                // Only these cases change the usage and range. The value lists stay as the
                // unsupported defaults set them.
                case Recorder_DoubleCaps.Recorder_Double_StorageRecordingTimeHistory:
                    Usage = PerceptionDriver.PlazaSettingUsage.PlazaSettingUsage_Settable;
                    dLower = 1.0;
                    // The product 60 * 60 * 24 * 60 equals 5,184,000.
                    dUpper = 60 * 60 * 24 * 60;
                    dStepSize = 1.0;
                    break;
                case Recorder_DoubleCaps.Recorder_Double_StoragePostTriggerRecordingTime:
                    Usage = PerceptionDriver.PlazaSettingUsage.PlazaSettingUsage_Settable;
                    dLower = 0.0;
                    dUpper = 60 * 60 * 24 * 60;
                    dStepSize = 1.0;
                    break;
                // The sweep delay range is 0 to 10 in whole steps.
                case Recorder_DoubleCaps.Recorder_Double_SweepDelay:
                    Usage = PerceptionDriver.PlazaSettingUsage.PlazaSettingUsage_Settable;
                    dLower = 0.0;
                    dUpper = 10;
                    dStepSize = 1.0;
                    break;
            }
        }




        /// <summary>
        /// Every string setting is reported as unsupported.
        /// </summary>
        protected override void GetStringCapabilities(Recorder_StringCaps strCaps, out PerceptionDriver.PlazaSettingUsage Usage, out int iLower, out int iUpper, out string[] strValueList, out PerceptionDriver.PlazaEntryEnabled[] strValueUsageList)
        {
            GetUnsupportedStringCapabilities(out Usage, out iLower, out iUpper, out strValueList, out strValueUsageList);
        }

        /// <summary>
        /// The six listed flags become settable with the default value lists left in place. Every
        /// other boolean setting stays unsupported.
        /// </summary>
        protected override void GetBooleanCapabilities(Recorder_BooleanCaps boolCaps, out PerceptionDriver.PlazaSettingUsage Usage, out bool[] bValueList, out PerceptionDriver.PlazaEntryEnabled[] bValueUsageList)
        {
            GetUnsupportedBooleanCapabilities(out Usage, out bValueList, out bValueUsageList);

            switch (boolCaps)
            {
                case Recorder_BooleanCaps.Recorder_Bool_SweepCountEnabled:
                case Recorder_BooleanCaps.Recorder_Bool_SweepStretchEnabled:
                case Recorder_BooleanCaps.Recorder_Bool_ExternalTriggerInEnabled:
                case Recorder_BooleanCaps.Recorder_Bool_ExternalTriggerOutEnabled:
                case Recorder_BooleanCaps.Recorder_Bool_AlarmOutEnabled:
                case Recorder_BooleanCaps.Recorder_Bool_AutoTriggerEnabled:
                    Usage = PerceptionDriver.PlazaSettingUsage.PlazaSettingUsage_Settable;
                    break;
            }
        }

        /// <summary>
        /// Simultaneous commands are accepted without any action, and Expected is left as passed
        /// in.
        /// </summary>
        protected override void SimultaneousExecuteInternal(ref PerceptionDriver.PlazaAcquisitionState Expected, PerceptionDriver.PlazaAcquisitionCommand command)
        {
        }

        /// <summary>
        /// Returns null, not an empty array, when the recorder is disabled or has no channels.
        /// Those early returns also leave the no-data counter unchanged.
        /// </summary>
        public override void GetDataBlocks(out DataBlock[] blocks)
        {
            blocks = null;
            if (!Enabled)
            {
                return;
            }

            if (m_Channels.Count <= 0)
            {
                return;
            }

            // Disabled channels are skipped. A channel that returns null adds nothing to the
            // result.
            foreach (DrvChannel ch in m_Channels)
            {
                if (ch.IsEnabled())
                {
                    var curBlocks = ch.GetData();
                    if (blocks == null)
                    {
                        // The first non-null result is used as returned. Each later result is
                        // concatenated into a new array, so blocks keep channel order. With three
                        // enabled channels returning 2, null and 3 blocks, the result has 5
                        // blocks.
                        blocks = curBlocks;
                    }
                    else if (curBlocks != null)
                    {
                        blocks = blocks.Concat(curBlocks).ToArray();
                    }
                }
            }

            // Counts consecutive polls that returned no blocks at all. On the tenth such poll the
            // user is warned once, and bNoDataShown blocks any repeat until OnRecordingStart
            // clears it.
            if (blocks == null)
            {
                nNoDataCount++;
                if (nNoDataCount >= NO_DATA_AFTER_INTERVALS && !bNoDataShown)
                {
                    NotificationManager.NotifyUser(NotificationType.NotificationType_OnScreen, NotifyType.NotifyType_Warning, "ManagedDriver", "Not receiving data from devices", "Not receiving data from devices");
                    bNoDataShown = true;
                }
            }
            else
            {
                // Any poll with data resets the count, so the warning needs ten empty polls in a
                // row.
                nNoDataCount = 0;
            }
        }

        /// <summary>
        /// Number of consecutive empty GetDataBlocks polls before the on-screen warning appears.
        /// </summary>
        const int NO_DATA_AFTER_INTERVALS = 10;
        int nNoDataCount = 0;
        bool bNoDataShown = false;

        /// <summary>
        /// Clears the no-data tracking so that each recording can warn once. Its result is whatever
        /// PrepareAcquisition returns.
        /// </summary>
        protected override bool OnRecordingStart()
        {
            nNoDataCount = 0;
            bNoDataShown = false;
            return PrepareAcquisition();
        }

        /// <summary>
        /// Stops only the channels that are enabled at this moment.
        /// </summary>
        protected override void OnRecordingStop()
        {
            StopAcquisition();
        }

        /// <summary>
        /// Prepares channels only on activation or command value 4242, and only when the state is
        /// neither Active nor Executing. This keeps an already running acquisition from being
        /// prepared again. Every command reports success.
        /// </summary>
        protected override bool DoControlAcquisition(PerceptionDriver.PlazaAcquisitionCommand Cmd)
        {
            switch (Cmd)
            {
                case PerceptionDriver.PlazaAcquisitionCommand.PlazaAcquisitionCommand_ExecuteActivate:
                case (PerceptionDriver.PlazaAcquisitionCommand)4242: // Unknown 'standby'
                    if (m_AcquisitionState != PerceptionDriver.PlazaAcquisitionState.PlazaAcquisitionState_Active
                        && m_AcquisitionState != PerceptionDriver.PlazaAcquisitionState.PlazaAcquisitionState_Executing)
                    {
                        OnPrepareStartAcquisition();
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Calls PrepareAcquisition on each enabled channel in channel order. Disabled channels are
        /// left untouched.
        /// </summary>
        private void OnPrepareStartAcquisition()
        {
            foreach (DrvChannel ch in m_Channels)
            {
                if (ch.IsEnabled())
                {
                    ch.PrepareAcquisition();
                }
            }
        }

        /// <summary>
        /// Reports success without doing any work. OnRecordingStart passes its result on to the
        /// caller.
        /// </summary>
        private bool PrepareAcquisition()
        {
            return true;
        }

        /// <summary>
        /// Stops each enabled channel in channel order. A channel disabled after it was prepared is
        /// not stopped here.
        /// </summary>
        private void StopAcquisition()
        {
            foreach (DrvChannel ch in m_Channels)
            {
                if (ch.IsEnabled())
                {
                    ch.StopAcquisition();
                }
            }
        }

        /// <summary>
        /// Zero-based position of this recorder on the mainframe. It selects the connector and the
        /// name letter.
        /// </summary>
        private int m_Index;
        private string m_RecorderName = null;
        private DrvMainframe m_DrvMainframe = null;
        /// <summary>
        /// Connector fetched once in the constructor. Channel counts and raw channels are read from
        /// it.
        /// </summary>
        private IConnector m_Connector = null;

        /// <summary>
        /// Computed as channel count times 1 / SampleInterval, counting disabled channels too. For
        /// example, 4 channels at a SampleInterval of 0.001 give 4000, and a fractional result is
        /// truncated by the cast to long.
        /// </summary>
        public long SamplesWrittenPerSecond
        {
            get
            {
                return (long)(m_Channels.Count * (1 / SampleInterval));
            }
        }
    }
}
