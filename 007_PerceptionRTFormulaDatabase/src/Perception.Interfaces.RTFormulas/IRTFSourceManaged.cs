using Perception.ILO.Engine;

namespace Perception.Interfaces.RTFormulas
{
	/// <summary>
	/// Where a source's data comes from.
	/// </summary>
	public interface IRTFSourceManaged
	{
		RTFSourceType Type { get; }

		int RecorderIndex { get; }

		int ChannelIndex { get; }
	}
}
