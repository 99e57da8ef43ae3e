using System;
using System.Collections.Generic;
using System.Linq;

namespace Perception.Interfaces
{
	/// <summary>
	/// Keeps the problems of a provider, one per provider and type, and tells the owner when one is
	/// added or removed (as its own and as an aggregated problem).
	/// </summary>
	public class ProblemContainer : IDisposable
	{
		private class Problem : IProblem
		{
			public ProblemType Type { get; set; }
			public IProblemProvider Provider { get; set; }
			public string Description { get; set; }
		}

		private readonly IProblemProviderOwner m_Owner;
		private readonly List<IProblem> m_Problems = new List<IProblem>();

		public ProblemContainer(IProblemProviderOwner owner, string name)
		{
			m_Owner = owner;
			Name = name;
		}

		public string Name { get; private set; }

		public int ProblemCount
		{
			get { lock (m_Problems) { return m_Problems.Count; } }
		}

		public int AggregateProblemCount
		{
			get { return ProblemCount; }
		}

		public IProblem GetProblem(int index)
		{
			lock (m_Problems)
			{
				return index >= 0 && index < m_Problems.Count ? m_Problems[index] : null;
			}
		}

		public IProblem GetAggregateProblem(int index)
		{
			return GetProblem(index);
		}

		/// <summary>Reports (or replaces) the provider's problem of this type: "<source>: <detail>".</summary>
		public void ReportProblem(IProblemProvider provider, ProblemType type, string source, object detail)
		{
			RemoveProblem(provider, type);
			Problem problem = new Problem { Type = type, Provider = provider, Description = string.Format("{0}: {1}", source, detail) };
			lock (m_Problems)
			{
				m_Problems.Add(problem);
			}
			m_Owner?.FireProblemAdded(provider, problem);
			m_Owner?.FireAggregateProblemAdded(provider, problem);
		}

		public void RemoveProblem(IProblemProvider provider, ProblemType type)
		{
			IProblem problem;
			lock (m_Problems)
			{
				problem = m_Problems.FirstOrDefault(p => p.Provider == provider && p.Type == type);
				if (problem == null)
					return;
				m_Problems.Remove(problem);
			}
			m_Owner?.FireProblemRemoved(provider, problem);
			m_Owner?.FireAggregateProblemRemoved(provider, problem);
		}

		public void Dispose()
		{
			lock (m_Problems)
			{
				m_Problems.Clear();
			}
		}
	}
}
