namespace Perception.Common
{
	/// <summary>
	/// Lets the program defer the refreshing of views while it makes many changes; when it resumes,
	/// EndDeferUpdates tells the views to refresh once.
	/// </summary>
	public static class UpdatePerformanceManager
	{
		public enum Action
		{
			DoRefresh,
			DeferUpdates,
		}

		public delegate void EndDeferUpdatesDelegate(Action action);

		public static event EndDeferUpdatesDelegate EndDeferUpdates;

		private static int s_DeferCount;
		private static readonly object s_Lock = new object();

		public static Action CurrentAction
		{
			get
			{
				lock (s_Lock)
				{
					return s_DeferCount > 0 ? Action.DeferUpdates : Action.DoRefresh;
				}
			}
		}

		public static void DeferUpdates()
		{
			lock (s_Lock)
			{
				s_DeferCount++;
			}
		}

		public static void ResumeUpdates()
		{
			lock (s_Lock)
			{
				if (s_DeferCount == 0)
					return;
				s_DeferCount--;
				if (s_DeferCount > 0)
					return;
			}
			EndDeferUpdates?.Invoke(Action.DoRefresh);
		}
	}
}
