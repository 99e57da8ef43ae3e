using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Perception.ILO.Engine;
using Perception.RPC_Callback;

namespace Perception.RTFormulaDatabase
{
	/// <summary>
	/// Where the formula database joins the program: keeps one formula sheet per mainframe, created
	/// over the mainframe's formula database and source list and connected as its event sink.
	/// </summary>
	public class RTFormulasManager
	{
		private static readonly RTFormulasManager s_Instance = new RTFormulasManager();
		private readonly object m_Lock = new object();
		private readonly Dictionary<RTFormulas, CtrlMainFrame> m_Mainframes = new Dictionary<RTFormulas, CtrlMainFrame>();
		private RTFormulaDatabaseRPC m_RemoteControl;

		private RTFormulasManager()
		{
		}

		public static RTFormulasManager Instance
		{
			get { return s_Instance; }
		}

		/// <summary>
		/// The sheet of the mainframe. A new sheet reads the lines stored in the mainframe and deploys them.
		/// </summary>
		public RTFormulas GetFormulas(CtrlMainFrame mainframe)
		{
			RTFormulas formulas;
			lock (m_Lock)
			{
				formulas = m_Mainframes.FirstOrDefault(entry => entry.Value == mainframe).Key;
				if (formulas != null)
					return formulas;
				formulas = new RTFormulas(mainframe.RTFormulaDB, new RTFSourcesManaged(mainframe.RTFSources));
				m_Mainframes.Add(formulas, mainframe);
			}
			mainframe.RTFormulaDB.Advise(formulas);
			formulas.Initialize();
			return formulas;
		}

		/// <summary>
		/// Disconnects the mainframe's sheet and disposes it; the mainframe keeps its lines and nodes.
		/// </summary>
		public void RemoveFormulas(CtrlMainFrame mainframe)
		{
			RTFormulas formulas;
			lock (m_Lock)
			{
				formulas = m_Mainframes.FirstOrDefault(entry => entry.Value == mainframe).Key;
				if (formulas == null)
					return;
			}
			mainframe.RTFormulaDB.Unadvise(formulas);
			formulas.Dispose();
			lock (m_Lock)
			{
				m_Mainframes.Remove(formulas);
			}
		}

		/// <summary>
		/// Answers the remote-control requests of the formula database through the program's
		/// callback manager (null disconnects).
		/// </summary>
		public void ConnectRemoteControl(IRPC_CallbackManager callbackManager)
		{
			lock (m_Lock)
			{
				m_RemoteControl?.Dispose();
				m_RemoteControl = callbackManager == null ? null : new RTFormulaDatabaseRPC(callbackManager);
			}
		}

		/// <summary>The sheets of all mainframes.</summary>
		public ReadOnlyCollection<RTFormulas> GetFormulas()
		{
			lock (m_Lock)
			{
				return new ReadOnlyCollection<RTFormulas>(m_Mainframes.Keys.ToList());
			}
		}

		/// <summary>The mainframe of a sheet, or null.</summary>
		public CtrlMainFrame GetMainframe(RTFormulas formulas)
		{
			lock (m_Lock)
			{
				CtrlMainFrame mainframe;
				return formulas != null && m_Mainframes.TryGetValue(formulas, out mainframe) ? mainframe : null;
			}
		}
	}
}
