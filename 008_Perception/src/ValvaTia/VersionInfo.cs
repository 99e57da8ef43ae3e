/*
 * Holds build-stamp string constants and two read-only flags that describe the running build.
 */
namespace ValvaTia
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class VersionInfo
    {

        public const string AsmBuildDay = "18215";
        public const string AsmBuildTime = "1353";
        public const string AsmBuildCompany = "SELDAVIK";

        public const string AsmBuildYear = "2018";
        public const string AsmTfsBuildNumber = "Perception_18215.102";
        public const string AsmTfsBranch = " Main";
		     

        /// <summary>
        /// True only when the entry assembly's file version info has none of the private,
        /// prerelease or special build flags set; it is read again on every access.
        /// </summary>
        public static bool IsReleasedVersion
        {
            get
            {
                System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
                if (!fileVersionInfo.IsPrivateBuild && !fileVersionInfo.IsPreRelease && !fileVersionInfo.IsSpecialBuild)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Always false here.
        /// </summary>
        internal static bool IsFeaturePreview
        {
            get
            {
                return false;
            }
        }
    }
}
