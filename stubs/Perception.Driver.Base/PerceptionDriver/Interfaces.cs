// Stand-in for the driver server's COM type library (PerceptionDriver): the interfaces through which the server drives a
// plug-in's mainframes, recorders and channels, and the event interfaces the plug-in's classes name as their sources.
namespace PerceptionDriver
{
	/// <summary>A mainframe as the server uses it: connect, disconnect, its recorders (counted from 1).</summary>
	public interface IDrvCtrlMainFrame
	{
		bool Connect(PlazaConnectionType Type, string Parameters, string UserName, string WorkstationName, string Password);
		bool Disconnect();
		int NumRecorders { get; }
		IDrvCtrlRecorder get_Recorder(int Index);
		void GetCommunicationAddress(out string bstrAddress);
		void GetNetworkLoad(out long pNetSpeed, out long pNetLoad, out long pThroughput);
	}

	/// <summary>A recorder as the server uses it: its name and its channels (counted from 1).</summary>
	public interface IDrvCtrlRecorder
	{
		string Name { get; }
		int NumChannels { get; }
		IDrvCtrlChannel get_Channel(int Index);
	}

	/// <summary>A channel as the server uses it: its name and units.</summary>
	public interface IDrvCtrlChannel
	{
		string Name { get; }
		string Units { get; }
	}

	/// <summary>Events of a configuration monitor: a mainframe was found.</summary>
	public interface _IDrvConfigurationMonitorEvents
	{
		void NewMainframe(string ArgumentsXML, string Name);
	}

	public delegate void _IDrvConfigurationMonitorEvents_NewMainframeEventHandler(string ArgumentsXML, string Name);

	/// <summary>Events of a mainframe (none is raised by the plug-ins here).</summary>
	public interface _IDrvCtrlMainFrameEvents
	{
	}

	/// <summary>Events of a recorder (none is raised by the plug-ins here).</summary>
	public interface _IDrvCtrlRecorderEvents
	{
	}

	/// <summary>Events of a channel (none is raised by the plug-ins here).</summary>
	public interface _IDrvCtrlChannelEvents
	{
	}
}
