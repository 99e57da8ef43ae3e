/*
 * Contracts for synchronizing subscribed data. A manager or factory hands out min/max
 * subscriptions for a named source within a group. Subscriptions report new data via DataAdded
 * with the affected Section and expose the sections, segments and data they hold. A
 * synchronization block receives the subscription manager and a variable store in Create, is
 * configured, connects inputs, starts and stops, and delivers synchronized values with a time
 * stamp and names.
 */
using System.Collections.Generic;

namespace Perception.RTFormulaDatabase.Synchronizer
{
	public delegate void CalculateTimeOutEventHandler(ISynchronizationBlock sender);

	public delegate void ConfigurationChangedEventHandler(ISynchronizationBlock sender);

	public delegate void DataAddedEventHandler(object sender, Section section);

	/// <summary>
	/// Unlike the public handlers, this one is internal and also carries the group name of the
	/// data.
	/// </summary>
	internal delegate void DataAvailableEventHandler(object sender, Section section, string groupName);

	public delegate void EntryRenamedEventHandler(object sender, string newName);

	/// <summary>
	/// Provides the sections for which data is available
	/// </summary>
	public interface IAvailableData
	{
		List<Section> Sections(Section timespan);
	}

	/// <summary>
	/// Subscription delivering min/max data
	/// </summary>
	public interface IMinMaxSubscription : ISubscriptionBase, IAvailableData, ISubscriptionEvents
	{
		/// <summary>
		/// Data, Segment and DataWithTimes give three views of one section; DataWithTimes returns
		/// the asynchronous form that keeps time values.
		/// </summary>
		DataSegment Data(Section section);

		RecordingInterface.IDataSegment Segment(Section section);

		AsyncDataSegment DataWithTimes(Section section);
	}

	/// <summary>
	/// Base of all subscriptions
	/// </summary>
	public interface ISubscriptionBase : IAvailableData, ISubscriptionEvents
	{
		void AddRef();

		bool Release();

		string Name { get; }

		string GroupName { get; }

		void Close();

		void Start();

		void Stop();

		double XStep { get; }

		string YUnit { get; }

		double SampleRate { set; }

		RecordingInterface.IDataSegments Segments(Section section);

		void SetLength(double timesliceLength, double interval);
	}

	/// <summary>
	/// Events of a subscription
	/// </summary>
	public interface ISubscriptionEvents
	{
		event DataAddedEventHandler DataAdded;

		event EntryRenamedEventHandler EntryRenamed;
	}

	/// <summary>
	/// Creates subscriptions
	/// </summary>
	public interface ISubscriptionFactory
	{
		/// <summary>
		/// A call that passes only the source and group name uses a history of 10, a length of 0.1
		/// seconds and an interval length of 1.
		/// </summary>
		IMinMaxSubscription SubscribeMinMax(string sourceName, string groupName, double history = 10d, double lengthInSeconds = 0.1, double intervalLength = 1d);
	}

	/// <summary>
	/// Manages subscriptions
	/// </summary>
	public interface ISubscriptionManager
	{
		void Unregister(ISubscriptionBase subscription);

		List<List<Section>> GetSourceSections(Section timespan);

		double HistoryLength { get; }

		IMinMaxSubscription SubscribeMinMax(string name, string groupName);

		/// <summary>
		/// This overload adds an exclude flag to the two-argument form.
		/// </summary>
		IMinMaxSubscription SubscribeMinMax(string name, string groupName, bool exclude);
	}

	/// <summary>
	/// A block that synchronizes its inputs
	/// </summary>
	public interface ISynchronizationBlock
	{
		event ConfigurationChangedEventHandler ConfigurationChanged;

		event CalculateTimeOutEventHandler CalculateTimeOut;

		string Name { get; }

		string RootName { get; }

		VariableStoreVariables Variables { get; }

		void Create(ISubscriptionManager subscriptionManager, IVariableStore variableStore);

		void Configure(ISynchronizationBlockConfiguration configuration);

		void ConnectInputs();

		void Start();

		/// <summary>
		/// The averageValues flag is passed along with the section to synchronize.
		/// </summary>
		void Synchronize(Section section, bool averageValues);

		void GetSynchronizedOutput(out double timeStamp, out List<double> values, out List<string> names);

		void Stop();

		void DisconnectInputs();
	}

	/// <summary>
	/// Stores the output variables of the blocks
	/// </summary>
	public interface IVariableStore
	{
		/// <summary>
		/// Variables are keyed by block name and variable name together, so equal variable names
		/// under different blocks stay apart.
		/// </summary>
		NumericalOutputVariable CreateNumericalVariable(string blockName, string variableName);

		NumericalOutputVariable GetNumericalVariable(string blockName, string variableName);

		bool Contains(string blockName, string variableName);

		void Remove(OutputVariableBase variable);

		VariableStoreVariables Get(string blockName);

		IEnumerable<OutputVariableBase> GetInstances(string blockName);
	}
}
