namespace RecordingInterface
{
    /// <summary>
    /// A run of samples without a gap.
    /// </summary>
    public interface IDataSegment
    {
        int NumberOfSamples { get; }

        /// <summary>The time of the first sample.</summary>
        double StartTime { get; }

        /// <summary>The time one step past the last sample.</summary>
        double EndTime { get; }

        double SampleInterval { get; }

        SegmentRelation RelationToPrevious { get; }

        /// <summary>The time of the first sample and the time one step past the last one.</summary>
        void DisplayRange(ref double xMin, ref double xMax);

        /// <summary>
        /// count values from sample first (1-based), every step-th; with step above 1 each value is a
        /// min/max pair of the step samples it stands for (2 * count doubles).
        /// </summary>
        void Waveform(DataSourceResultType type, int first, int count, int step, ref object values);

        /// <summary>count samples from sample first (1-based), every step-th, with their times.</summary>
        void WaveformWithTimes(DataSourceResultType type, int first, int count, int step, ref object values, ref object times);
    }
}
