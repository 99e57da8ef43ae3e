/// <summary>
/// Holds the major and minor version prefix as a compile-time string constant.
/// </summary>
class VersionNumber { public const string MajorMinorPrefix = "7.26."; }
