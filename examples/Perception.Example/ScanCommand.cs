using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Driver.Base;
using Perception.Driver.CommonApi;
using Perception.Driver.CommonApi.HWNodes.Mainframe;
using PerceptionDriver;

namespace Perception.Example
{
	static partial class Commands
	{
		/// <summary>
		/// The driver server's part for the Common API driver (001): creates its configuration monitor, polls it and prints
		/// what it announces (with no licence key: nothing, and the log says why). Then, behind the licence check, the
		/// mainframe of the first scanned gateway: its information and connect XML, connect, its recorders and channels,
		/// a short recording with the data blocks of each data interval, stop and disconnect. The gateways come from
		/// SELDAVIK_DRIVER_CONFIGURATION_FOLDER and SELDAVIK_STREAMING_SETTINGS (see the Common API stand-in).
		/// </summary>
		static int scan(string[] args)
		{
			DrvCommonApiConfigurationMonitor monitor = new DrvCommonApiConfigurationMonitor();
			List<string> announced = new List<string>();
			monitor.NewMainframe += (xml, name) => { Console.WriteLine("announced \"{0}\": {1}", name, xml); announced.Add(xml); };
			// The poll's work runs on the caller's scheduler: with one that runs it at once, the poll is over when it returns.
			Task.Factory.StartNew(monitor.PollForMainframes, CancellationToken.None, TaskCreationOptions.None, new InlineScheduler()).Wait();
			Console.WriteLine("the monitor announced {0} mainframe(s)", announced.Count);

			IDevice device = WCommonApiFactory.Instance.CommonApiEnvironment.Scan().FirstOrDefault(d => d.ModuleType == "PrivalixGW");
			if (device == null)
			{
				Console.WriteLine("no gateway found");
				return 1;
			}
			DrvScannedMF scanned = new DrvScannedMF_Privalix(device);
			string connectXml = scanned.GetConnectionXML(monitor.DriverID);
			IDrvCtrlMainFrame refused;
			monitor.GetMainframe(connectXml, out refused);
			Console.WriteLine("the monitor's mainframe for \"{0}\": {1}", scanned.Name, refused == null ? "none" : refused.GetType().Name);

			Console.WriteLine("behind the licence check:");
			Console.WriteLine("information: {0}", scanned.GetMainframeXML());
			Console.WriteLine("connect arguments: {0}", connectXml);
			DrvMainframe mainframe = new DrvMainframe_Privalix(monitor, scanned);
			if (!mainframe.Connect(PlazaConnectionType.PlazaConnectionPerceptionProtocol, connectXml, Environment.UserName, Environment.MachineName, string.Empty))
			{
				Console.WriteLine("connect failed");
				return 1;
			}
			for (int r = 1; r <= mainframe.NumRecorders; r++)
			{
				IDrvCtrlRecorder recorder = mainframe.get_Recorder(r);
				Console.WriteLine("{0}: {1} channel(s)", recorder.Name, recorder.NumChannels);
				for (int c = 1; c <= recorder.NumChannels; c++)
				{
					Console.WriteLine("  {0} [{1}]", recorder.get_Channel(c).Name, recorder.get_Channel(c).Units);
				}
			}

			monitor.UpdateRecordingState(Recording_State.RECORDING_STATE__RUN);
			for (int interval = 0; interval < 3; interval++)
			{
				Thread.Sleep(300);
				monitor.PrepareData();
				for (int r = 1; r <= mainframe.NumRecorders; r++)
				{
					RecorderBase recorder = (RecorderBase)mainframe.get_Recorder(r);
					DataBlock[] blocks;
					recorder.GetDataBlocks(out blocks);
					foreach (DataBlock block in blocks ?? new DataBlock[0])
					{
						Console.WriteLine("{0} channel {1}: {2} value(s) from {3:F3} s every {4:F3} s: {5} ...", recorder.Name, block.ChannelIndex, block.Values.Length,
							block.StartTime, block.SampleInterval, string.Join(" ", block.Values.Take(3).Select(value => value.ToString("F3"))));
					}
				}
			}
			monitor.UpdateRecordingState(Recording_State.RECORDING_STATE__STOP);
			mainframe.Disconnect();
			Console.WriteLine("stopped and disconnected: {0} recorder(s)", mainframe.NumRecorders);
			WCommonApiFactory.DestroyInstance();
			return 0;
		}

		/// <summary>Runs each task at once on the thread that starts it.</summary>
		sealed class InlineScheduler : TaskScheduler
		{
			protected override void QueueTask(Task task) { TryExecuteTask(task); }
			protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return TryExecuteTask(task); }
			protected override IEnumerable<Task> GetScheduledTasks() { return Enumerable.Empty<Task>(); }
		}
	}
}
