using System.Diagnostics.Contracts;

/// <summary>
/// A class providing access to software version number information
/// </summary>
internal class VersionNumber
{
    /// <summary>The prefix to the maintenance branch version number.</summary>
    public const string MajorMinorPrefix = "7.26.";

    /// <summary>Public constructor</summary>
    public VersionNumber() { }
}
