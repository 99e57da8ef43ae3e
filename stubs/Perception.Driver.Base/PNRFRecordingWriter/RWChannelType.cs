// Stand-in for the recording writer's type library (PNRFRecordingWriter): the kind of a channel's data.
namespace PNRFRecordingWriter
{
	public enum RWChannelType
	{
		/// <summary>Samples at a fixed interval from a start time.</summary>
		RWCT_SYNC = 0,
		/// <summary>Samples each with its own time stamp.</summary>
		RWCT_ASYNC = 1,
	}
}
