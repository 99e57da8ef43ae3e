/*
 * Holds build stamp constants and reports whether the running executable is a release build.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Reflection;

namespace ValvaTia
{
    [ExcludeFromCodeCoverage]
    internal class VersionInfo
    {
        public const String AsmBuildDay = "18215";
        public const String AsmBuildTime = "1353";
        public const String AsmBuildCompany = "SELDAVIK";
        public const String AsmBuildYear = "2018";
        public const String AsmTfsBuildNumber = "Perception_18215.102";
        public const String AsmTfsBranch = " Main";

        public static bool IsReleasedVersion
        {
            get
            {
                //only returns true for "Release" build config
                FileVersionInfo fvInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                // Counts as a release only when the entry assembly's file version carries none of
                // the private, pre-release or special build flags.
                if (fvInfo.IsPrivateBuild == false && fvInfo.IsPreRelease == false && fvInfo.IsSpecialBuild == false)
                {
                    return true;
                }
                return false;
            }
        }
        internal static bool IsFeaturePreview
        {
            get
            {
                // Fixed to false, so feature-preview checks always see it disabled.
                return false;
            }
        }
    }
}
