/*
 * Holds one input's data for a section, either as a plain or a timed segment, with start time,
 * interval and unit. Each flag is true only when its segment exists and is valid.
 */
namespace Perception.RTFormulaDatabase.Synchronizer
{
    class SampleData
    {
        public DataSegment Data { get; set; }
        public AsyncDataSegment AsyncData { get; set; }
        public double StartTime { get; internal set; }
        public double Interval { get; internal set; }
        public bool DataAvailable { get { return Data != null && Data.Section.Valid; } }
        public bool AsyncDataAvailable { get { return AsyncData != null && AsyncData.Section.Valid; } }
        public string YUnit { get; set; }
    }
}
