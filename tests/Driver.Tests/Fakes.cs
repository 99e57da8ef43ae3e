/*
 * Helpers for the driver tests: a scheduler that runs tasks on the calling thread, and small
 * implementations of the Common API device, connector and channel interfaces that have fixed
 * values. DriverRuleTests builds a device from a module type and any number of connectors, each
 * connector from a list of channel names. Every channel is its own single synchronous signal.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Perception.CommonApi.APIWrapper.Interfaces;
using Xunit;

// The tests share the Common API singleton and the environment that points it at the gateway stand-in.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Driver.Tests
{
	/// <summary>Runs each task at once on the thread that starts it: a poll started under it is over when it returns.</summary>
	sealed class InlineScheduler : TaskScheduler
	{
		/// <summary>
		/// A queued task runs at once, so StartNew does not return until the task body has ended.
		/// </summary>
		protected override void QueueTask(Task task) { TryExecuteTask(task); }
		protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return TryExecuteTask(task); }
		/// <summary>
		/// Nothing is ever left waiting in a queue, so the list of scheduled tasks is always empty.
		/// </summary>
		protected override IEnumerable<Task> GetScheduledTasks() { return new Task[0]; }
	}

	// Devices of a given shape for the rules (the jobs run on the Common API stand-in).
	class FakeDevice : IDevice
	{
		/// <summary>
		/// The order of the connectors sets the recorder order, A then B. The Connectors property
		/// is typed as the interface, so the constructor casts it back to the list class to add to
		/// it.
		/// </summary>
		public FakeDevice(string moduleType, params FakeConnector[] connectors)
		{
			ModuleType = moduleType;
			Connectors = new Connectors();
			((Connectors)Connectors).AddRange(connectors);
		}
		public bool IsConnected { get; private set; }
		public string FirmwareVersion { get { return "1.2.3.4"; } }
		public string UUID { get { return ModuleType + "@127.0.0.1"; } }
		public string ModuleType { get; private set; }
		public string IpAddress { get { return "127.0.0.1"; } }
		public int Port { get { return 7411; } }
		public string Name { get; set; }
		public string SubNetMask { get { return "255.0.0.0"; } }
		public string GateWay { get { return string.Empty; } }
		public string MacAddress { get { return string.Empty; } }
		public string SerialNumber { get { return "1"; } }
		public IConnectors Connectors { get; private set; }
		public int ConnectorCount { get { return Connectors.Count; } }
		/// <summary>
		/// Connecting always succeeds and sets IsConnected; Disconnect clears it.
		/// </summary>
		public bool Connect() { return IsConnected = true; }
		public void Disconnect() { IsConnected = false; }
	}

	class FakeConnector : IConnector
	{
		/// <summary>
		/// One channel per name, kept in order; an empty name is allowed, which makes the driver
		/// assign its own name.
		/// </summary>
		public FakeConnector(params string[] channelNames)
		{
			Channels = new Channels();
			foreach (string name in channelNames)
			{
				((Channels)Channels).Add(new FakeChannel(name));
			}
		}
		public IChannels Channels { get; private set; }
		public int ChannelCount { get { return Channels.Count; } }
	}

	/// <summary>
	/// The channel lists itself as its only signal, at 100 per second, enabled, in V. GetValues
	/// returns null, so these devices yield no measurement data.
	/// </summary>
	class FakeChannel : IChannel, ISignal
	{
		readonly Signals m_Signals = new Signals();
		public FakeChannel(string name) { Name = name; m_Signals.Add(this); }
		public ISignals Signals { get { return m_Signals; } }
		public int SignalCount { get { return 1; } }
		public bool IsSynchronous { get { return true; } }
		public bool Enabled { get { return true; } }
		public string Name { get; private set; }
		public string YUnit { get { return "V"; } }
		public double Samplerate { get { return 100; } }
		public IMeasurementValues GetValues() { return null; }
		public void AddToMeasurement() { }
		public void RemoveFromMeasurement() { }
	}

	/// <summary>
	/// List subclasses that carry the collection interfaces, so the fakes can fill them with Add
	/// and AddRange.
	/// </summary>
	class Connectors : List<IConnector>, IConnectors { }
	class Channels : List<IChannel>, IChannels { }
	class Signals : List<ISignal>, ISignals { }
}
