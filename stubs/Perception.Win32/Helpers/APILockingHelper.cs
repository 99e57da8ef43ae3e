// Stand-in for the program's API locking helper: Lock is the one re-entrant lock every call into the measurement API
// is made under; disposing what it returns releases it.
using System;
using System.Threading;

namespace Perception.Win32.Helpers
{
	public static class APILockingHelper
	{
		static readonly object s_ApiLock = new object();

		/// <summary>Takes the lock (again, for the thread already holding it); dispose the result to release it.</summary>
		public static IDisposable Lock
		{
			get { return new Holder(); }
		}

		sealed class Holder : IDisposable
		{
			bool m_bHeld;

			public Holder()
			{
				Monitor.Enter(s_ApiLock);
				m_bHeld = true;
			}

			public void Dispose()
			{
				if (m_bHeld)
				{
					m_bHeld = false;
					Monitor.Exit(s_ApiLock);
				}
			}
		}
	}
}
