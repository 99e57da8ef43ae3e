/*
 * Runs the driver's jobs as a caller would: first discovery through the configuration monitor,
 * then describing, connecting, recording from and disconnecting one scanned gateway. The
 * constructor writes a settings file into a fresh temp folder, holding an address and two signals
 * as name;rate;unit, along with a Gateways.xml. It points two environment variables at them, and
 * the scan then shows a gateway with that address, name and those signals. Dispose destroys the
 * WCommonApiFactory singleton and deletes the folder, so each test scans from scratch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Driver.Base;
using Perception.Driver.CommonApi;
using Perception.Driver.CommonApi.HWNodes.Mainframe;
using PerceptionDriver;
using Xunit;

namespace Driver.Tests
{
	/// <summary>The driver's jobs as the driver server calls them, over 003, the Common API stand-in and the gateway stand-in.</summary>
	public class DriverJobTests : IDisposable
	{
		/// <summary>
		/// A new GUID per test instance gives each test its own folder, which Dispose deletes with
		/// everything in it.
		/// </summary>
		readonly string m_Folder = Path.Combine(Path.GetTempPath(), "DriverTests-" + Guid.NewGuid().ToString("N"));
		readonly DrvCommonApiConfigurationMonitor m_Monitor = new DrvCommonApiConfigurationMonitor();

		public DriverJobTests()
		{
			Directory.CreateDirectory(m_Folder);
			File.WriteAllLines(Path.Combine(m_Folder, "gateway.txt"), new[] { "address=127.0.0.1", "signal=Speed;100;rpm", "signal=Oil/Temp;100;degC" });
			File.WriteAllText(Path.Combine(m_Folder, "Gateways.xml"),
				"<Configuration><Gateway Name=\"Gateway A\" Address=\"127.0.0.1\" StreamingPort=\"7411\" HttpPort=\"8080\" /></Configuration>");
			Environment.SetEnvironmentVariable("SELDAVIK_STREAMING_SETTINGS", Path.Combine(m_Folder, "gateway.txt"));
			Environment.SetEnvironmentVariable("SELDAVIK_DRIVER_CONFIGURATION_FOLDER", m_Folder);
		}

		public void Dispose()
		{
			WCommonApiFactory.DestroyInstance();
			Directory.Delete(m_Folder, true);
		}

		static IDevice ScanGateway()
		{
			return WCommonApiFactory.Instance.CommonApiEnvironment.Scan().Single();
		}

		[Fact]
		public async Task Discovery_WithNoKeyAnnouncesNothingAndSaysWhy()
		{
			List<string> announced = new List<string>();
			m_Monitor.NewMainframe += (xml, name) => announced.Add(name);
			// Console.Error is swapped for a StringWriter so the refusal text can be asserted, and
			// the finally block restores it even if the poll throws.
			StringWriter log = new StringWriter();
			TextWriter stderr = Console.Error;
			Console.SetError(log);
			try
			{
				// The InlineScheduler runs PollForMainframes on this thread, so the poll has fully
				// finished when the await returns and the announced list is final.
				await Task.Factory.StartNew(m_Monitor.PollForMainframes, CancellationToken.None, TaskCreationOptions.None, new InlineScheduler());
			}
			finally
			{
				Console.SetError(stderr);
			}

			Assert.Empty(announced);
			Assert.Contains("mainframe of type 'PrivalixGW' which is currently not a supported option", log.ToString());
			// A valid connection XML for the scanned gateway still finds no mainframe, and the
			// info request returns an empty string, so the poll kept nothing.
			string connectXml = new DrvScannedMF_Privalix(ScanGateway()).GetConnectionXML(m_Monitor.DriverID);
			IDrvCtrlMainFrame mainframe;
			m_Monitor.GetMainframe(connectXml, out mainframe);
			Assert.Null(mainframe);
			Assert.Equal(string.Empty, m_Monitor.RequestMainFrameInfo(connectXml, 0));
		}

		[Fact]
		public void BehindTheCheck_MainframeDescribesConnectsRecordsAndDisconnects()
		{
			IDevice device = ScanGateway();
			DrvScannedMF scanned = new DrvScannedMF_Privalix(device);
			XmlDocument info = new XmlDocument();
			info.LoadXml(scanned.GetMainframeXML());
			Assert.Equal("PrivalixGW", info.SelectSingleNode("//MainFrame/Type").InnerText);
			Assert.Equal("127.0.0.1", info.SelectSingleNode("//MainFrame/IPAddress").InnerText);
			Assert.Equal(device.FirmwareVersion ?? string.Empty, info.SelectSingleNode("//MainFrame/FirmwareVersion").InnerText);
			Assert.Equal("1", info.SelectSingleNode("//MainFrame/RecorderCount").InnerText);
			XmlDocument connect = new XmlDocument();
			connect.LoadXml(scanned.GetConnectionXML(m_Monitor.DriverID));
			Assert.Equal(device.UUID, connect.SelectSingleNode("//UUID").InnerText);
			Assert.Equal("Gateway A", connect.SelectSingleNode("//NetworkName").InnerText);

			// The mainframe is built directly rather than through DrvCommonApiMFFactory, which
			// returns null for this type when no key is present (see DriverRuleTests).
			DrvMainframe mainframe = new DrvMainframe_Privalix(m_Monitor, scanned);
			Assert.True(mainframe.Connect(PlazaConnectionType.PlazaConnectionPerceptionProtocol, connect.OuterXml, "user", "station", string.Empty));
			Assert.True(device.IsConnected);
			Assert.Equal(1, mainframe.NumRecorders);
			RecorderBase recorder = (RecorderBase)mainframe.get_Recorder(1);
			Assert.Equal("Recorder A", recorder.Name);
			// The settings signal "Oil/Temp" comes back as channel "Oil_Temp", with the slash
			// replaced. Channels are numbered from 1 in settings order.
			Assert.Equal(new[] { "Speed", "Oil_Temp" }, Enumerable.Range(1, recorder.NumChannels).Select(c => recorder.get_Channel(c).Name));
			Assert.Equal(new[] { "rpm", "degC" }, Enumerable.Range(1, recorder.NumChannels).Select(c => recorder.get_Channel(c).Units));

			// The 300 ms wait lets samples arrive at the 100 per second rate from the settings
			// file, which is about 30 per channel. The assertion below asks for only 10, and the
			// interval is 1/100 = 0.01 s.
			Assert.True(m_Monitor.UpdateRecordingState(Recording_State.RECORDING_STATE__RUN));
			Thread.Sleep(300);
			m_Monitor.PrepareData();
			DataBlock[] blocks;
			recorder.GetDataBlocks(out blocks);
			Assert.Equal(new[] { 1, 2 }, blocks.Select(block => block.ChannelIndex));
			foreach (DataBlock block in blocks)
			{
				Assert.IsType<SyncDataBlock>(block);
				Assert.Equal(0.01, block.SampleInterval, 9);
				Assert.True(block.Values.Length >= 10);
				// For 10 values starting at 2.00 the end time is 2.00 + 9 × 0.01 = 2.09, so the
				// last sample's time is the end, not one interval past it.
				Assert.Equal(block.StartTime + (block.Values.Length - 1) * 0.01, block.EndTime, 6);
			}

			Assert.True(m_Monitor.UpdateRecordingState(Recording_State.RECORDING_STATE__STOP));
			Assert.Equal(Recording_State.RECORDING_STATE__STOP, m_Monitor.CurrentRecordingState);
			Thread.Sleep(100);
			// After STOP and a 100 ms wait, PrepareData leaves the recorder with a null array, not
			// an empty one.
			m_Monitor.PrepareData();
			recorder.GetDataBlocks(out blocks);
			Assert.Null(blocks);
			Assert.True(mainframe.Disconnect());
			Assert.False(device.IsConnected);
			// Disconnect drops the recorders that Connect built, so the count goes back from 1 to
			// 0.
			Assert.Equal(0, mainframe.NumRecorders);
		}
	}
}
