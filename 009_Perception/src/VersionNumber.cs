/// <summary>
/// Holds the major and minor prefix of the product version as a constant, which the summary says is
/// raised after each stage build is published; creating an instance does nothing.
/// </summary>
internal class VersionNumber
{
    /// <summary>
    /// Increment minor, for every stage build. Always needs to
    /// be changed, after the build has been published as a stage build!
    /// </summary>
    /// <remarks>Convention: FilesVersion==AssemblyVersion==ProductVersion. Because of this,
    /// the version number can be retrieved from the four digit alpha version number
    /// in the .NET domain code using System.AppDomain.CurrentDomain.ApplicationIdentity.Version.
    /// </remarks>
    public const string MajorMinorPrefix = "7.26.";
    /// <summary>
    /// Create a new version number object
    /// </summary>
    public VersionNumber()
    {
    }
}
