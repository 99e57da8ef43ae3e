/*
 * Concrete mainframe for the MX1609 that creates one DrvRecorder_MX1609 per connector listed in
 * the scanned record, so a device with four connectors gets recorders 0 to 3 at connect time.
 * Connection, channel limit and settings are inherited from DrvMainframe, and the class is exposed
 * to COM with the mainframe event interface as its event source.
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
	[ExcludeFromCodeCoverage]
	public class DrvMainframe_MX1609 : DrvMainframe
	{
		#region Ctor

		public DrvMainframe_MX1609(ConfigurationMonitorBase monBase,DrvScannedMF scannedMf) : base(monBase, scannedMf)
		{ }
		#endregion

		#region DrvMainframe overrides

		protected override int GetNumberOfRecorders()
		{
			return ConnectorCount;
		}

		protected override DrvRecorder CreateRecorder(DrvMainframe mainframe, int index)
		{
			return new DrvRecorder_MX1609(mainframe, index);
		}

		protected override ManagedMainframeType MainframeType
		{
			get
			{
				return ManagedMainframeType.SYNERGY64;
			}
		}
		#endregion
	}
}
