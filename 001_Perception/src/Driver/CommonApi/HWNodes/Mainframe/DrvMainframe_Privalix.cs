/*
 * Concrete mainframe for the Privalix that builds one DrvRecorder_Privalix per connector and
 * departs from DrvMainframe in two places: it computes network load from its recorders, and it
 * reports a PTP sync status in the master TMB settings. Connection, channel limit and the
 * remaining settings are inherited, and the class is exposed to COM with the mainframe event
 * interface as its event source.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using PerceptionDriver;
using Perception.Driver.CommonApi.HWNodes.Recorder;
using Perception.Driver.Base;

namespace Perception.Driver.CommonApi.HWNodes.Mainframe
{
	[ComVisible(true), ComSourceInterfaces(typeof(_IDrvCtrlMainFrameEvents))]
	[ClassInterface(ClassInterfaceType.None)]
	[SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
	public class DrvMainframe_Privalix : DrvMainframe
	{
		#region Ctor

		public DrvMainframe_Privalix(ConfigurationMonitorBase monBase,DrvScannedMF scannedMf) : base(monBase, scannedMf)
		{ }
		#endregion

		#region DrvMainframe overrides

		protected override int GetNumberOfRecorders()
		{
			return ConnectorCount;
		}

		protected override DrvRecorder CreateRecorder(DrvMainframe mainframe, int index)
		{
			return new DrvRecorder_Privalix(mainframe, index);
		}

		protected override ManagedMainframeType MainframeType
		{
			get
			{
                return ManagedMainframeType.BLACKHAWK64;
			}
		}
		#endregion

		#region DrvCtrlMainFrame implemented interface members
		/// <summary>
		/// Speed and throughput are fixed at 1,000,000,000 and 800,000,000. Load is rebuilt from
		/// zero on each call as the sum of SamplesWrittenPerSecond times 64 over the recorders; for
		/// example, two recorders writing 1,000,000 samples per second each give 128,000,000.
		/// </summary>
		public override void GetNetworkLoad(out long pNetSpeed, out long pNetLoad, out long pThroughput)
		{
			pNetSpeed = 1000000000;
			pThroughput = 800000000;
			pNetLoad = 0;

			foreach (IDrvCtrlRecorder recorder in m_Recorders)
			{
				// Entries that are not DrvRecorder instances add nothing to the load.
				DrvRecorder rec = recorder as DrvRecorder;
				if (rec != null)
				{
					pNetLoad += rec.SamplesWrittenPerSecond * 8 * 8;
				}
			}
		}

		/// <summary>
		/// Same values as the DrvMainframe override except the sync status, which is reported as
		/// PTP rather than the enum default.
		/// </summary>
		protected override void ReadMasterTmbSettings(ref PlazaMasterTmbMode Mode, ref int ModeConflict, ref PlazaMasterTmbSyncSource SyncSource, ref int SyncSourceConflict, ref PlazaMasterTmbSyncStatus SyncStatus, ref int SyncStatusConflict, ref PlazaMasterSlaveMode MasterSlaveMode, ref int MasterSlaveModeConflict)
		{
			Mode = PlazaMasterTmbMode.MasterTmb_Disabled;
			ModeConflict = (int)PlazaSettingStatus.Setting_Normal;

			SyncSource = PlazaMasterTmbSyncSource.MasterTmb_Internal;
			SyncSourceConflict = (int)PlazaSettingStatus.Setting_Normal;

			//The default TmbSyncStatus is Internal, which is an asynchronous state
			SyncStatus = PlazaMasterTmbSyncStatus.MasterTmbSync_Ptp;
			SyncStatusConflict = (int)PlazaSettingStatus.Setting_Normal;

			MasterSlaveMode = PlazaMasterSlaveMode.MasterSlaveMode_Independent;
			MasterSlaveModeConflict = (int)PlazaSettingStatus.Setting_Normal;
		}
        #endregion
    }
}
