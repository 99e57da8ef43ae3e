/*
 * Checks the remote read-out of formula values, along with the synchronising pieces under it. The
 * first test connects an RPC_CallbackManager to the RTFormulasManager singleton and runs
 * acquisition. It starts synchronisation through a command, reads names and values as items, polls
 * until the values match, and stops and disconnects again. The other two feed time-stamped samples
 * straight into a Synchronizer and a DataSegment and check the numbers that come out.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Perception.Common.DataMgrHelper;
using Perception.ILO.Engine;
using Perception.RPC_Callback;
using Perception.RTFormulaDatabase;
using Perception.RTFormulaDatabase.Synchronizer;
using Xunit;

// The engine stand-in has one acquisition system, so a run in one test would block deployment in another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RTFormulaDatabase.Tests
{
	/// <summary>The remote read-out of synchronized formula values, and the Synchronizer rules it rests on.</summary>
	public class RemoteReadOutTests
	{
		[Fact]
		public void ReadOut_NamesOfStoredScalarFormulas_ValuesFollowScalar_StopReleases()
		{
			CtrlMainFrame mainframe = new CtrlMainFrame("RPC");
			mainframe.RTFSources.AddPhysicalChannel("Ch1", 1, 1);
			RTFormulas sheet = RTFormulasManager.Instance.GetFormulas(mainframe);
			// Speed = 2 and Torque = 2 × 3 + 1 = 7 are stored scalars. Raw depends on an input,
			// and Hidden has storage turned off, so neither is named below.
			string[][] lines = { new[] { "Speed", "2" }, new[] { "Torque", "Speed * 3 + 1" }, new[] { "Raw", "Ch1 * 2" }, new[] { "Hidden", "5" } };
			for (int i = 0; i < lines.Length; i++)
			{
				sheet[i + 1].Expression = lines[i][1];
				sheet[i + 1].Name = lines[i][0];
				sheet[i + 1].StorageEnabled = lines[i][0] != "Hidden";
			}
			RPC_CallbackManager remoteControl = new RPC_CallbackManager();
			RTFormulasManager.Instance.ConnectRemoteControl(remoteControl);
			object value = null;
			try
			{
				mainframe.AcquisitionSystem.Groups.GroupAll.Start();
				Assert.Equal(RPC_CallbackResult.SUCCEEDED, remoteControl.PerformCommand(RPC_CallBackCommand.RTFD_START_SYNCHRONIZATION, ref value));
				Assert.Equal(RPC_CallbackResult.SUCCEEDED, remoteControl.GetItem(RPC_CallBackItem.RTFD_UPDATE_VALUES, ref value));
				Assert.Equal(RPC_CallbackResult.SUCCEEDED, remoteControl.GetItem(RPC_CallBackItem.RTFD_UPDATE_NAMES, ref value));
				// Each name is prefixed with "Active.RTFormulas.RPC_" plus the mainframe name, and
				// then the line name.
				Assert.Equal(new[] { "Active.RTFormulas.RPC_RTFormulas.Speed", "Active.RTFormulas.RPC_RTFormulas.Torque" }, (string[])value);

				// Each values array holds three entries: one that must be positive, then Speed and
				// Torque in the order of the names.
				double[] values = WaitForValues(remoteControl, v => v[1] == 2.0);
				Assert.Equal(7.0, values[2]);
				Assert.True(values[0] > 0.0);

				sheet["Speed"].SetScalarValue(4);
				// After Speed is set to 4, Torque follows as 4 × 3 + 1 = 13.
				values = WaitForValues(remoteControl, v => v[1] == 4.0);
				Assert.Equal(13.0, values[2]);

				Assert.Equal(RPC_CallbackResult.SUCCEEDED, remoteControl.PerformCommand(RPC_CallBackCommand.RTFD_STOP_SYNCHRONIZATION, ref value));
				// Stopping synchronisation leaves no subscription on the Speed entry.
				Assert.Equal(0, PoolEntryEx.SubscriptionCount("Active.RTFormulas.RPC_RTFormulas.Speed"));
			}
			finally
			{
				mainframe.AcquisitionSystem.Groups.GroupAll.Stop();
				RTFormulasManager.Instance.ConnectRemoteControl(null);
				RTFormulasManager.Instance.RemoveFormulas(mainframe);
			}
			// The cleanup in the finally block, disconnecting the remote control in particular,
			// leaves the callback manager with no handlers.
			Assert.Equal(0, remoteControl.HandlerCount);
		}

		/// <summary>
		/// Polls every 50 ms for up to 10 s and returns the first three-entry array that meets the
		/// condition; otherwise it throws, listing the last values seen.
		/// </summary>
		private static double[] WaitForValues(RPC_CallbackManager remoteControl, Func<double[], bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			object value = null;
			while (watch.ElapsedMilliseconds < 10000)
			{
				remoteControl.GetItem(RPC_CallBackItem.RTFD_UPDATE_VALUES, ref value);
				double[] values = value as double[];
				if (values != null && values.Length == 3 && condition(values))
					return values;
				Thread.Sleep(50);
			}
			throw new TimeoutException("no such values: " + string.Join(", ", (value as double[]) ?? new double[0]));
		}

		/// <summary>
		/// The segment runs from the first time to the last time plus 1. For times 1 to 6 it covers
		/// 1 to 7, with each sample at its given time.
		/// </summary>
		private static InputData Input(string name, double[] times, double[] samples)
		{
			InputData input = new InputData(name);
			input.SampleData.AsyncData = new AsyncDataSegment(times.First(), times.Last() + 1, samples, times);
			return input;
		}

		[Fact]
		public void Synchronizer_CommonSectionLatestOrAverage_TimeoutMakesValuesStale()
		{
			using (VariableStore store = new VariableStore())
			using (Synchronizer synchronizer = new Synchronizer("Block", "Root", store))
			{
				synchronizer.Configure(new[] { new Variable("R.A", "None", false, false, false), new Variable("R.B", "None", false, false, false) });
				InputData[] data =
				{
					Input("R.A", new[] { 1.0, 2, 3, 4, 5, 6 }, new[] { 10.0, 20, 30, 40, 50, 60 }),
					Input("R.B", new[] { 3.0, 4, 5 }, new[] { 1.0, 2, 3 }),
				};
				double time;
				System.Collections.Generic.List<double> values;
				System.Collections.Generic.List<string> names;

				// A has samples at 1 to 6 and B at 3 to 5, so the latest common time is 5, which
				// gives A = 50 and B = 3.
				synchronizer.Process(new Section(0, 10), data, false);
				synchronizer.GetOutput(out time, out values, out names);
				Assert.Equal(5.0, time);
				Assert.Equal(new[] { 50.0, 3.0 }, values);
				Assert.Equal(new[] { "R.A", "R.B" }, names);

				// Averaging gives 40 and 2, which fits the samples at 3, 4 and 5 (30, 40, 50 and
				// 1, 2, 3).
				synchronizer.Process(new Section(0, 10), data, true);
				synchronizer.GetOutput(out time, out values, out names);
				Assert.Equal(new[] { 40.0, 2.0 }, values);

				// With no section, the output time and every value are NaN.
				synchronizer.Process(null, data, false);
				synchronizer.GetOutput(out time, out values, out names);
				Assert.True(double.IsNaN(time));
				Assert.All(values, v => Assert.True(double.IsNaN(v)));
			}
		}

		[Fact]
		public void DataSegment_JoinsFollowingBlockWithoutLosingSamples_SkipsOverlap()
		{
			DataSegment segment = new DataSegment(0.0, 0.0, 3.0, new[] { 1.0, 2, 3 }, 1.0);
			// The second block follows on from the first, and all six values are kept in order.
			segment.AddData(3.0, 1.0, 3.0, 6.0, new[] { 4.0, 5, 6 });
			Assert.Equal(6, segment.Count);
			Assert.Equal(new[] { 1.0, 2, 3, 4, 5, 6 }, Enumerable.Range(0, 6).Select(i => segment[i]));

			// The third block repeats the value 6 already held, so only 7 and 8 are appended, for
			// a count of 8.
			segment.AddData(5.0, 1.0, 5.0, 8.0, new[] { 6.0, 7, 8 });
			Assert.Equal(8, segment.Count);
			Assert.Equal(new[] { 7.0, 8 }, new[] { segment[6], segment[7] });
		}
	}
}
