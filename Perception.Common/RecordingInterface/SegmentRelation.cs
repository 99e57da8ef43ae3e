namespace RecordingInterface
{
    /// <summary>
    /// How a segment relates to the one before it.
    /// </summary>
    public enum SegmentRelation
    {
        SegRelationNone,
        SegRelationPreceding,
        SegRelationOverlap,
    }
}
