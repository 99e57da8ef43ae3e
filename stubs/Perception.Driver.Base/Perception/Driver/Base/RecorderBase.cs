// Stand-in for the driver server's framework (Perception.Driver.Base): a recorder of a connected mainframe. It holds
// the channels (counted from 1), reads its name, enabled state and sample rate from the driver's settings, starts the
// acquisition when recording leaves STOP (OnRecordingStart, then the activate command) and stops it on STOP; the server
// collects its data blocks each data interval.
using System;
using System.Collections.Generic;
using PerceptionDriver;

namespace Perception.Driver.Base
{
	public abstract class RecorderBase : DriverNodeBase, IDrvCtrlRecorder
	{
		protected List<ChannelBase> m_Channels = new List<ChannelBase>();
		protected PlazaAcquisitionState m_AcquisitionState = PlazaAcquisitionState.PlazaAcquisitionState_Idle;
		private Recording_State m_RecordingState = Recording_State.RECORDING_STATE__STOP;

		protected RecorderBase(MainFrameBase mainframe)
		{
			UserMode = PlazaGuiMode.PlazaGuiMode_Record;
		}

		/// <summary>The mode the user works in (set by the server).</summary>
		public PlazaGuiMode UserMode { get; set; }

		public string Name
		{
			get
			{
				string name = string.Empty;
				bool enabled = true;
				ReadNameAndEnabled(ref name, ref enabled);
				return name;
			}
		}

		/// <summary>Whether the recorder records; enabled unless the driver's common settings say otherwise.</summary>
		public bool Enabled
		{
			get
			{
				string name = string.Empty;
				bool enabled = true;
				ReadNameAndEnabled(ref name, ref enabled);
				return enabled;
			}
		}

		/// <summary>Seconds between two samples at the recorder's high sampling frequency.</summary>
		public double SampleInterval
		{
			get
			{
				double high = 0, low = 0;
				int highConflict = 0, lowConflict = 0, clkConflict = 0, divider = 1, dividerConflict = 0;
				PlazaClockSource clk = 0;
				ReadTimebaseSettings(ref high, ref highConflict, ref low, ref lowConflict, ref clk, ref clkConflict, ref divider, ref dividerConflict);
				return 1.0 / high;
			}
		}

		public int NumChannels
		{
			get { return m_Channels.Count; }
		}

		/// <summary>The channel at <paramref name="Index"/>, counted from 1; null if there is none.</summary>
		public IDrvCtrlChannel get_Channel(int Index)
		{
			if (Index < 1 || Index > m_Channels.Count)
			{
				return null;
			}
			return m_Channels[Index - 1];
		}

		/// <summary>The blocks of data the recorder's channels gathered since the last call; null if none.</summary>
		public abstract void GetDataBlocks(out DataBlock[] blocks);

		internal void UpdateRecordingState(Recording_State newState)
		{
			switch (newState)
			{
				case Recording_State.RECORDING_STATE__RUN:
				case Recording_State.RECORDING_STATE__PAUSE:
					if (m_RecordingState == Recording_State.RECORDING_STATE__STOP && OnRecordingStart())
					{
						if (DoControlAcquisition(PlazaAcquisitionCommand.PlazaAcquisitionCommand_ExecuteActivate))
						{
							m_AcquisitionState = PlazaAcquisitionState.PlazaAcquisitionState_Executing;
						}
					}
					break;
				case Recording_State.RECORDING_STATE__STOP:
					if (m_RecordingState != Recording_State.RECORDING_STATE__STOP)
					{
						OnRecordingStop();
						m_AcquisitionState = PlazaAcquisitionState.PlazaAcquisitionState_Idle;
					}
					break;
			}
			m_RecordingState = newState;
		}

		private void ReadNameAndEnabled(ref string name, ref bool enabled)
		{
			string groupName = string.Empty;
			int nameConflict = 0, groupNameConflict = 0, enabledConflict = 0, sampleWidthConflict = 0;
			PlazaSampleWidth sampleWidth = PlazaSampleWidth.PlazaSampleWidth_Double;
			ReadCommonSettingsEx(ref name, ref nameConflict, ref groupName, ref groupNameConflict, ref enabled, ref enabledConflict, ref sampleWidth, ref sampleWidthConflict);
		}

		protected abstract bool OnRecordingStart();
		protected abstract void OnRecordingStop();
		protected abstract bool DoControlAcquisition(PlazaAcquisitionCommand Cmd);
		protected abstract void SimultaneousExecuteInternal(ref PlazaAcquisitionState Expected, PlazaAcquisitionCommand command);

		protected abstract void ReadCommonSettingsEx(ref string Name, ref int NameConflict, ref string GroupName, ref int GroupNameConflict, ref bool Enabled, ref int EnabledConflict, ref PlazaSampleWidth SampleWidth, ref int SampleWidthConflict);
		protected abstract void ReadInfoSettings(ref string PhysicalName, ref int PhysicalNameConflict, ref string SerialNumber, ref int SerialNumberConflict, ref string Type, ref int TypeConflict, ref string SoftwareVersion, ref int SoftwareVersionConflict);
		protected abstract void ReadStorageSettings(ref PlazaStorageMode StorageMode, ref int StorageModeConflict, ref PlazaRecordingMode RecordingMode, ref int RecordingModeConflict, ref double RecordingTimeHistory, ref int RecordingTimeHistoryConflict, ref double PostTriggerRecordingTime, ref int PostTriggerRecordingTimeConflict);
		protected abstract void ReadSweepSettings(ref int SweepLength, ref int LengthConflict, ref double TriggerPosition, ref int PositionConflict, ref double Delay, ref int DelayConflict, ref PlazaSweepMode Mode, ref int ModeConflict, ref bool SweepCountEnabled, ref int SweepCountEnabledConflict, ref int SweepCount, ref int SweepCountConflict, ref int SlowSweepLength, ref int SlowLengthConflict, ref double SlowTriggerPosition, ref int SlowPositionConflict, ref bool SweepStretchEnabled, ref int SweepStretchEnabledConflict);
		protected abstract void ReadTimebaseSettings(ref double HighSamplingFrequency, ref int HighSamplingFrequencyConflict, ref double LowSamplingFrequency, ref int LowSamplingFrequencyConflict, ref PlazaClockSource ClkSource, ref int ClkSourceConflict, ref int ExternalClockDivider, ref int ExternalClockDividerConflict);
		protected abstract void ReadTriggerBusSettings(ref PlazaTriggerBusMode MasterSlaveBusMode, ref int MasterSlaveBusModeConflict, ref PlazaTriggerBusMode TriggerBus1Mode, ref int TriggerBus1ModeConflict, ref PlazaTriggerBusMode TriggerBus2Mode, ref int TriggerBus2ModeConflict, ref PlazaTriggerBusMode TriggerBus3Mode, ref int TriggerBus3ModeConflict, ref bool ExternalTriggerInEnabled, ref int ExternalTriggerInModeConflict, ref bool ExternalTriggerOutEnabled, ref int ExternalTriggerOutEnabledConflict, ref bool AutoTriggerEnabled, ref int AutoTriggerEnabledConflict, ref bool AlarmOutEnabled, ref int AlarmOutEnabledConflict);
		protected abstract void ReadCalibrationInfo(ref DateTime CalibrationDate, ref int CalibrationDateConflict, ref DateTime VerificationDate, ref int VerificationDateConflict, ref string CalibrationLab, ref int CalibrationLabConflict, ref string VerificationLab, ref int VerificationLabConflict);

		protected abstract void GetIntegerCapabilities(Recorder_IntCaps caps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out int iStepSize, out int[] iValueList, out PlazaEntryEnabled[] iValueUsageList);
		protected abstract void GetDoubleCapabilities(Recorder_DoubleCaps dblCaps, out PlazaSettingUsage Usage, out double dLower, out double dUpper, out double dStepSize, out double[] dValueList, out PlazaEntryEnabled[] dValueUsageList);
		protected abstract void GetStringCapabilities(Recorder_StringCaps strCaps, out PlazaSettingUsage Usage, out int iLower, out int iUpper, out string[] strValueList, out PlazaEntryEnabled[] strValueUsageList);
		protected abstract void GetBooleanCapabilities(Recorder_BooleanCaps boolCaps, out PlazaSettingUsage Usage, out bool[] bValueList, out PlazaEntryEnabled[] bValueUsageList);
	}
}
