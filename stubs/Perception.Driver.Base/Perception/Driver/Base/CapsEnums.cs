// Stand-in for the driver server's framework (Perception.Driver.Base): the settings whose capabilities the server asks
// a mainframe, recorder or channel for, with the members the plug-ins use.
namespace Perception.Driver.Base
{
	public enum Mainframe_IntCaps
	{
	}

	public enum Mainframe_DoubleCaps
	{
	}

	public enum Mainframe_StringCaps
	{
	}

	public enum Mainframe_BooleanCaps
	{
	}

	public enum Recorder_IntCaps
	{
		Recorder_Int_TriggerPosition,
		Recorder_Int_SweepLength,
		Recorder_Int_SweepCount,
		Recorder_Int_SweepMode,
		Recorder_Int_StorageMode,
		Recorder_Int_RecordingMode,
		Recorder_Int_SlowSweepLength,
		Recorder_Int_SlowTriggerPosition,
	}

	public enum Recorder_DoubleCaps
	{
		Recorder_Double_HighSamplingFrequency,
		Recorder_Double_LowSamplingFrequency,
		Recorder_Double_StorageRecordingTimeHistory,
		Recorder_Double_StoragePostTriggerRecordingTime,
		Recorder_Double_SweepDelay,
	}

	public enum Recorder_StringCaps
	{
	}

	public enum Recorder_BooleanCaps
	{
		Recorder_Bool_SweepCountEnabled,
		Recorder_Bool_SweepStretchEnabled,
		Recorder_Bool_ExternalTriggerInEnabled,
		Recorder_Bool_ExternalTriggerOutEnabled,
		Recorder_Bool_AlarmOutEnabled,
		Recorder_Bool_AutoTriggerEnabled,
	}

	public enum AnalogChannel_IntCaps
	{
		ADU_BITS,
	}

	public enum AnalogChannel_DoubleCaps
	{
	}

	public enum AnalogChannel_StringCaps
	{
	}

	public enum AnalogChannel_BooleanCaps
	{
	}

	public enum AnalogChannel_DblArrCaps
	{
	}
}
