// Stand-in for the engine's acquisition system: one group of all mainframes that is idle until a run starts.
using System;

namespace Perception.ILO.Engine
{
	public delegate void AcquisitionStateChangedDelegate(object sender, int Running, int OneShot, int Stopping, int Paused, int Idle);
	public delegate void StorageActiveChangedExDelegate(object sender, bool newVal);

	public class CtrlGroup
	{
		public bool AcquisitionIdle { get; private set; } = true;
		public bool StorageActive { get; private set; }

		public event AcquisitionStateChangedDelegate AcquisitionStateChanged;
		public event StorageActiveChangedExDelegate StorageActiveChangedEx;

		/// <summary>Starts a run (acquiring and storing).</summary>
		public void Start()
		{
			AcquisitionIdle = false;
			StorageActive = true;
			AcquisitionStateChanged?.Invoke(this, 1, 0, 0, 0, 0);
			StorageActiveChangedEx?.Invoke(this, true);
		}

		/// <summary>Stops the run.</summary>
		public void Stop()
		{
			AcquisitionIdle = true;
			StorageActive = false;
			StorageActiveChangedEx?.Invoke(this, false);
			AcquisitionStateChanged?.Invoke(this, 0, 0, 0, 0, 1);
		}
	}

	public class CtrlGroups
	{
		public CtrlGroup GroupAll { get; } = new CtrlGroup();
	}

	public class CtrlAcquisitionSystem
	{
		public CtrlGroups Groups { get; } = new CtrlGroups();

		public static event EventHandler CapabilityUpdaterCollectionChanged;

		public static void FireCapabilityUpdaterCollectionChanged()
		{
			CapabilityUpdaterCollectionChanged?.Invoke(null, EventArgs.Empty);
		}
	}

	public static class CtrlAcquisitionSystemFactory
	{
		private static readonly CtrlAcquisitionSystem s_System = new CtrlAcquisitionSystem();

		public static CtrlAcquisitionSystem Create()
		{
			return s_System;
		}
	}
}
