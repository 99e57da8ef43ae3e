namespace Perception.PluginManager
{
	/// <summary>
	/// Callbacks a plug-in manager asks.
	/// </summary>
	public static class Delegates
	{
		/// <summary>A yes/no question about Data (e.g. an assembly).</summary>
		public delegate bool BoolDelegate(object Data);
	}
}
