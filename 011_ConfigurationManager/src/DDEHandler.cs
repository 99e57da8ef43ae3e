/*
 * Lets a running instance receive another launch's command-line arguments. InvokeExistingInstance
 * passes them to every registered parser in registration order, through a static list that all
 * instances share.
 */
using System;
using System.Collections.Generic;
using percExeServers;

namespace ConfigurationManager
{
	class DDEHandler : MarshalByRefObject
	{
		private static List<IRemotableIPC> m_lstIPC;

		static DDEHandler()
		{
			m_lstIPC = new List<IRemotableIPC>(3);
		}

		public void InvokeExistingInstance(string[] Args)
		{
			ParseCommandLine(Args);
		}

		public static void RegisterParser(IRemotableIPC Parser)
		{
			// Duplicates aren't filtered, so a parser registered twice parses each command line
			// twice.
			if (m_lstIPC != null)
				m_lstIPC.Add(Parser);
		}

		public static bool UnregisterParser(IRemotableIPC Parser)
		{
			return m_lstIPC != null && m_lstIPC.Remove(Parser);
		}

		public static void ParseCommandLine(string[] Args)
		{
			if (m_lstIPC == null)
				return;

			foreach (var i in m_lstIPC)
				i.ParseCommandLine(Args);
		}
	}
}
