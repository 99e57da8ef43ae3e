/*
 * Fixed English names for the kinds of data a real-time function takes, readable only inside this
 * assembly.
 */
namespace Perception.EngineCommon.Settings
{
	/// <summary>
	/// Display names of the kinds of data a real-time function takes.
	/// </summary>
	internal static class Strings
	{
		/// <summary>
		/// Each getter returns a literal rather than a culture lookup, so the text is the same
		/// whatever the user's language.
		/// </summary>
		internal static string IDS_RTFDB_TYPE_UNKNOWN { get { return "unknown"; } }
		internal static string IDS_RTFDB_TYPE_SCALAR { get { return "scalar"; } }
		internal static string IDS_RTFDB_TYPE_SYNC_ANALOG { get { return "synchronous analog input"; } }
		internal static string IDS_RTFDB_TYPE_TC_ANGLE { get { return "thermocouple angle"; } }
		internal static string IDS_RTFDB_TYPE_SYNC_EVENT { get { return "synchronous event input"; } }
		internal static string IDS_RTFDB_TYPE_SYNC_SAMPLES { get { return "synchronous samples"; } }
		internal static string IDS_RTFDB_TYPE_ASYNC_SAMPLES { get { return "asynchronous samples"; } }
		internal static string IDS_RTFDB_TYPE_CYCLES { get { return "cycles"; } }
		internal static string IDS_RTFDB_TYPE_FILTERED_SYNC_ANALOG_INPUT { get { return "filtered synchronous analog input"; } }
	}
}
