using System.Collections.Generic;

namespace RecordingInterface
{
    /// <summary>
    /// The segments of a data request, in time order; the indexer counts from 1.
    /// </summary>
    public interface IDataSegments : IEnumerable<IDataSegment>
    {
        int Count { get; }

        IDataSegment this[int index] { get; }
    }
}
