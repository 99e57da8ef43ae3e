/*
 * Command that sets four formulas on a mainframe with one physical channel and turns storage off
 * for the formula named Hidden. It connects a remote-control callback manager to the formula
 * manager and starts acquisition. It then starts synchronization, reads values and names, polls
 * the values six times at 500 ms intervals, changing Speed to 4 before the fourth poll, and stops
 * synchronization and acquisition. Last, it prints how many subscriptions remain on Speed's pool
 * entry and disconnects the remote control.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Perception.Common.DataMgrHelper;
using Perception.ILO.Engine;
using Perception.RPC_Callback;
using Perception.RTFormulaDatabase;

namespace Perception.Example
{
	static partial class Commands
	{
		/// <summary>rpc: scalar and non-scalar formulas on a stand-in mainframe, a run, and the remote read-out of the
		/// synchronized formula values through the remote-control stand-in (START, NAMES, VALUES, SetScalarValue, STOP).</summary>
		static int rpc(string[] args)
		{
			CtrlMainFrame mainframe = new CtrlMainFrame("MF1");
			mainframe.RTFSources.AddPhysicalChannel("Ch1", 1, 1);
			RTFormulas sheet = RTFormulasManager.Instance.GetFormulas(mainframe);
			string[][] lines = { new[] { "Speed", "2" }, new[] { "Torque", "Speed * 3 + 1" }, new[] { "Raw", "Ch1 * 2" }, new[] { "Hidden", "5" } };
			for (int i = 0; i < lines.Length; i++)
			{
				sheet[i + 1].Expression = lines[i][1];
				sheet[i + 1].Name = lines[i][0];
				sheet[i + 1].StorageEnabled = lines[i][0] != "Hidden";
				Console.WriteLine("{0} = {1}: {2}, storage {3}", sheet[i + 1].Name, sheet[i + 1].Expression, sheet[i + 1].ResultType, sheet[i + 1].StorageEnabled);
			}
			RPC_CallbackManager remoteControl = new RPC_CallbackManager();
			RTFormulasManager.Instance.ConnectRemoteControl(remoteControl);

			object value = null;
			mainframe.AcquisitionSystem.Groups.GroupAll.Start();
			Console.WriteLine("START: {0}", remoteControl.PerformCommand(RPC_CallBackCommand.RTFD_START_SYNCHRONIZATION, ref value));
			Console.WriteLine("VALUES before data: {0} {1}", remoteControl.GetItem(RPC_CallBackItem.RTFD_UPDATE_VALUES, ref value), Format(value));
			remoteControl.GetItem(RPC_CallBackItem.RTFD_UPDATE_NAMES, ref value);
			Console.WriteLine("NAMES: {0}", Format(value));
			// Speed changes at i == 3, about two seconds in; Torque's expression gives 2 * 3 + 1 =
			// 7 before the change and 4 * 3 + 1 = 13 after it.
			for (int i = 0; i < 6; i++)
			{
				Thread.Sleep(500);
				if (i == 3)
				{
					sheet["Speed"].SetScalarValue(4);
					Console.WriteLine("SetScalarValue(Speed, 4)");
				}
				remoteControl.GetItem(RPC_CallBackItem.RTFD_UPDATE_VALUES, ref value);
				Console.WriteLine("VALUES: {0}", Format(value));
			}
			Console.WriteLine("STOP: {0}", remoteControl.PerformCommand(RPC_CallBackCommand.RTFD_STOP_SYNCHRONIZATION, ref value));
			mainframe.AcquisitionSystem.Groups.GroupAll.Stop();
			Console.WriteLine("subscriptions left: {0}", PoolEntryEx.SubscriptionCount("Active.RTFormulas." + mainframe.FormulaRecorderName + ".Speed"));
			RTFormulasManager.Instance.ConnectRemoteControl(null);
			return 0;
		}

		/// <summary>
		/// Shows a double array with up to three decimals, a string array as a joined list, null as
		/// (none), and anything else through ToString.
		/// </summary>
		static string Format(object value)
		{
			if (value is double[])
				return "[" + string.Join(", ", ((double[])value).Select(v => v.ToString("0.###", CultureInfo.InvariantCulture))) + "]";
			if (value is string[])
				return "[" + string.Join(", ", (string[])value) + "]";
			return value == null ? "(none)" : value.ToString();
		}
	}
}
