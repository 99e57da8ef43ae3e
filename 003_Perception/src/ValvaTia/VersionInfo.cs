/*
 * Reports build information for the running program. IsReleasedVersion reads the file version
 * flags of the entry assembly, and the remaining members are fixed build identifiers.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace ValvaTia
{
    #region Classes
    [ExcludeFromCodeCoverage]
    internal class VersionInfo
    {
        public static bool IsReleasedVersion
        {
            get
            {
                // RELEASE BUILD: this should be true for a release build.
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                // Counts as released only when none of the private, pre-release or special build
                // flags is set.
                if (!fvi.IsPrivateBuild && !fvi.IsPreRelease && !fvi.IsSpecialBuild)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        internal static bool IsFeaturePreview
        {
            get
            {
                return false;
            }
        }
        public const string AsmBuildDay = "18215";
        public const string AsmBuildTime = "1353";
        public const string AsmBuildCompany = "ExampleCorp";
        public const string AsmBuildYear = "2018";
        public const string AsmTfsBuildNumber = "Perception_18215.102";
        public const string AsmTfsBranch = " Main";
    }
    #endregion
}
