/// <summary>
/// Holds only a fixed major.minor version prefix string; instances carry no state.
/// </summary>
internal class VersionNumber
{
    public VersionNumber()
    {
    }

    public const string MajorMinorPrefix = "7.26.";
}
