// Stand-in for the front-panel COM server "OfflineSetupFPServer.exe" (type library percExeServers).
// There is no COM here: Perception.Win32.Ole32.CoCreateExecutableComObject creates CFPServerClass
// directly. No front panel shows here, so the server holds no texts and Reset, which the program asks
// for when it starts and when it ends, has nothing to blank.
using System.Runtime.InteropServices;

namespace percExeServers
{
	/// <summary>
	/// The callbacks a client hands to the front-panel server.
	/// </summary>
	[ComVisible(true)]
	public interface IFPServerCallback
	{
		void CloseProcessRequested();
		void FrontPanelTextChanged(string bstrText, string bstrID);
		void ProgressChanged();
		void StatusChanged(bool fStatus, string bstrText);
	}

	/// <summary>
	/// The front-panel server's interface.
	/// </summary>
	[ComVisible(true)]
	public interface IFPServer
	{
		/// <summary>Blanks every front-panel text the server holds.</summary>
		void Reset();
	}

	/// <summary>
	/// The coclass interface of the server.
	/// </summary>
	public interface CFPServer : IFPServer
	{
	}

	/// <summary>
	/// The server itself.
	/// </summary>
	public class CFPServerClass : CFPServer
	{
		public void Reset()
		{
		}
	}
}
