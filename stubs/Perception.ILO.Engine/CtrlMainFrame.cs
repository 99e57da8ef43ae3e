// Stand-in for the engine's mainframe object: its name, its real-time formula database, its
// source list and its field bus settings (no EtherCAT card).
using System.Collections.Generic;

namespace Perception.ILO.Engine
{
	public delegate void FieldBusSettingsChangedDelegate(object sender, CtrlFieldBusSettingItem Mask, CtrlFieldBusConfigurationMode ConfigMode, double MinimumLatency, bool OverrideLatency, double UserDefinedLatency);

	public class CtrlMainFrame
	{
		private CtrlFieldBusConfigurationMode m_ConfigMode = CtrlFieldBusConfigurationMode.cfbConfigMode8FrameSlots;
		private double m_MinimumLatency;
		private bool m_OverrideLatency;
		private double m_UserDefinedLatency;

		public CtrlMainFrame(string name)
		{
			Name = name;
			AcquisitionSystem = CtrlAcquisitionSystemFactory.Create();
			RTFSources = new RTFSources();
			RTFormulaDB = new CtrlRTFormulaDB(this);
			EngineHelper.MainFrames.Add(this);
		}

		public string Name { get; private set; }
		/// <summary>The recorder the mainframe's formula results are stored in.</summary>
		public string FormulaRecorderName { get { return Name + "_RTFormulas"; } }
		public CtrlAcquisitionSystem AcquisitionSystem { get; private set; }
		public RTFSources RTFSources { get; private set; }
		public CtrlRTFormulaDB RTFormulaDB { get; private set; }
		public object EtherCATCard { get { return null; } }

		public event FieldBusSettingsChangedDelegate FieldBusSettingsChanged;

		public void GetFieldBusSettings(CtrlFieldBusSettingItem mask, out CtrlFieldBusConfigurationMode configMode, out double minimumLatency, out bool overrideLatency, out double userDefinedLatency)
		{
			configMode = m_ConfigMode;
			minimumLatency = m_MinimumLatency;
			overrideLatency = m_OverrideLatency;
			userDefinedLatency = m_UserDefinedLatency;
		}

		public void SetFieldBusSettings(CtrlFieldBusSettingItem mask, CtrlFieldBusConfigurationMode configMode, double minimumLatency, bool overrideLatency, double userDefinedLatency)
		{
			if ((mask & CtrlFieldBusSettingItem.cfbMaskConfigMode) != 0)
				m_ConfigMode = configMode;
			m_MinimumLatency = minimumLatency;
			m_OverrideLatency = overrideLatency;
			m_UserDefinedLatency = userDefinedLatency;
			FieldBusSettingsChanged?.Invoke(this, mask, m_ConfigMode, m_MinimumLatency, m_OverrideLatency, m_UserDefinedLatency);
		}
	}

	public static class EngineHelper
	{
		public static readonly List<CtrlMainFrame> MainFrames = new List<CtrlMainFrame>();

		public static CtrlGroups Groups { get { return CtrlAcquisitionSystemFactory.Create().Groups; } }

		public static List<CtrlMainFrame> GetAllMainFrames(List<CtrlMainFrame> mainframes)
		{
			return new List<CtrlMainFrame>(mainframes);
		}
	}
}
