// Stand-in for the host program's remote-control callback interfaces and manager.
using System.Collections.Generic;
using System.Linq;

namespace Perception.RPC_Callback
{
	public enum RPC_CallBackItem
	{
		RTFD_UPDATE_NAMES,
		RTFD_UPDATE_VALUES,
	}

	public enum RPC_CallBackCommand
	{
		RTFD_START_SYNCHRONIZATION,
		RTFD_STOP_SYNCHRONIZATION,
	}

	public enum RPC_CallbackResult
	{
		SUCCEEDED,
		FAILED,
		IGNORED,
	}

	public interface IRPC_CallbackHandler
	{
		IEnumerable<RPC_CallBackItem> SupportedItems { get; }
		IEnumerable<RPC_CallBackCommand> SupportedCommands { get; }
		RPC_CallbackResult GetItem(RPC_CallBackItem item, ref object value);
		RPC_CallbackResult SetItem(RPC_CallBackItem item, object value);
		RPC_CallbackResult PerformCommand(RPC_CallBackCommand item, ref object value);
	}

	public interface IRPC_CallbackManager
	{
		void RegisterHandler(IRPC_CallbackHandler handler);
		void UnregisterHandler(IRPC_CallbackHandler handler);
	}

	/// <summary>Keeps the registered handlers; a caller's request goes to the first handler that supports it.</summary>
	public class RPC_CallbackManager : IRPC_CallbackManager
	{
		private readonly List<IRPC_CallbackHandler> m_Handlers = new List<IRPC_CallbackHandler>();

		public void RegisterHandler(IRPC_CallbackHandler handler)
		{
			lock (m_Handlers)
			{
				if (!m_Handlers.Contains(handler))
					m_Handlers.Add(handler);
			}
		}

		public void UnregisterHandler(IRPC_CallbackHandler handler)
		{
			lock (m_Handlers)
			{
				m_Handlers.Remove(handler);
			}
		}

		public int HandlerCount
		{
			get { lock (m_Handlers) { return m_Handlers.Count; } }
		}

		public RPC_CallbackResult GetItem(RPC_CallBackItem item, ref object value)
		{
			IRPC_CallbackHandler handler = Find(h => h.SupportedItems.Contains(item));
			return handler == null ? RPC_CallbackResult.IGNORED : handler.GetItem(item, ref value);
		}

		public RPC_CallbackResult SetItem(RPC_CallBackItem item, object value)
		{
			IRPC_CallbackHandler handler = Find(h => h.SupportedItems.Contains(item));
			return handler == null ? RPC_CallbackResult.IGNORED : handler.SetItem(item, value);
		}

		public RPC_CallbackResult PerformCommand(RPC_CallBackCommand command, ref object value)
		{
			IRPC_CallbackHandler handler = Find(h => h.SupportedCommands.Contains(command));
			return handler == null ? RPC_CallbackResult.IGNORED : handler.PerformCommand(command, ref value);
		}

		private IRPC_CallbackHandler Find(System.Func<IRPC_CallbackHandler, bool> supports)
		{
			lock (m_Handlers)
			{
				return m_Handlers.FirstOrDefault(supports);
			}
		}
	}
}
