/*
 * Holds fixed build constants for the assembly, and two flags that describe the kind of build.
 */
using System.Diagnostics.CodeAnalysis;
#pragma warning disable 1591

namespace ValvaTia
{
    /// <summary>
    /// Description of Version.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class VersionInfo
    {
        // for non modifyable version number elements, needs to be (re-) set manually with each new release
        public const string AsmBuildDay = "18215";
        // exact build time is used internally by Microsoft components, only
        public const string AsmBuildTime = "1353";      // ok here
        public const string AsmBuildCompany = "SELDAVIK";
        public const string AsmBuildYear = "2018";      // ok here
        public const string AsmTfsBuildNumber = "Perception_18215.102";   // ok here

        public const string AsmTfsBranch = " Main";

        /// <summary>
        /// indicates a release version
        /// </summary>
        public static bool IsReleasedVersion
        {
            get
            {
                // The file version resource of the entry assembly is read on every access; the
                // build counts as released only when it is marked neither private, pre-release nor
                // special.
                System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
                if (!fvi.IsPrivateBuild && !fvi.IsPreRelease && !fvi.IsSpecialBuild)
                    return true;
                else
                    return false;
            }
        }
        internal static bool IsFeaturePreview
        {
            get
            {
                return false;
            }
        }
    }
}
