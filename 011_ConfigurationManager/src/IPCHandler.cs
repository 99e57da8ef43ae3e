/*
 * Parses forwarded command-line arguments and hands the first existing file with a recognized
 * extension to the offline file loader.
 */
using System;
using System.IO;
using System.Collections.Generic;
using percExeServers;

namespace ConfigurationManager
{
	class IPCHandler : IRemotableIPC
	{
		private IOfflineFileLoader m_OfflineFileLoader;
		/// <summary>
		/// Extensions are stored without the leading dot and matched case-sensitively by Contains,
		/// so "a.PNRF" is not recognized.
		/// </summary>
		private List<string> m_Extensions = new List<string>(4);
		private delegate void ParseCommandLineDelegate(string Arg);

		public IPCHandler(IOfflineFileLoader Loader)
		{
			m_OfflineFileLoader = Loader;
			m_Extensions.Add("pvwb");
			m_Extensions.Add("pnrf");
			m_Extensions.Add("pofflinemainframe");
			m_Extensions.Add("pofflineconfig");
		}

		private void HandleParameter(string Parameter)
		{
		}

		public void ParseCommandLine(string[] Args)
		{
			if (Args == null || Args.Length == 0)
				return;

			foreach (var i in Args)
			{
				if (!string.IsNullOrEmpty(i))
				{
					FileInfo Info = new FileInfo(i);

					// Exists is false for directories and missing paths. The break loads at most
					// one file per command line: for "a.pnrf b.pvwb" only a.pnrf is loaded.
					if (Info.Exists && m_Extensions.Contains(Info.Extension.TrimStart('.')))
					{
						// The forwarded file comes in on a remoting thread; the form loads it on its own.
						System.Windows.Forms.Control form = m_OfflineFileLoader as System.Windows.Forms.Control;
						if (form != null && form.InvokeRequired)
							form.BeginInvoke(new ParseCommandLineDelegate(m_OfflineFileLoader.LoadFile), i);
						else
							m_OfflineFileLoader.LoadFile(i);
						break;
					}
				}
			}
		}
	}
}
