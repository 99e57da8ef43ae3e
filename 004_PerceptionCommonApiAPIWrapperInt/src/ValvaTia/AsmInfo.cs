using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System;
using System.Runtime.CompilerServices;


// This code was generated. Do Not Change!!

internal class VersionNumber
{
    public const string MajorMinorPrefix = "7.26.";
}
namespace ValvaTia
{
    [ExcludeFromCodeCoverage]
    class VersionInfo
    {
        /// <summary>
        /// Day of Year, number used for revision number of assembly
        /// </summary>
        public const string AsmBuildDay = "18215";

        /// <summary>
        ///  Military Time, number used for build number of assembly
        /// </summary>
        public const string AsmBuildTime = "1353";      // military Time
        public const string AsmBuildCompany = "SELDAVIK";
        public const string AsmBuildYear = "2018";

        /// <summary>
        /// git branch from where the build was generated
        /// </summary>
        public const string AsmTfsBranch = " Main";

        /// <summary>
        /// TFS build number with repository (e.g. "Perception_18200.118")
        /// </summary>
        public const string AsmTfsBuildNumber = "Perception_18215.102";     // TFS build number for short traceability

        /// <summary>
        /// Returns false if the entry assembly is a private, pre-release or special build.
        /// </summary>
        public static bool IsReleasedVersion
        {
            get
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                if (info.IsPrivateBuild || info.IsPreRelease || info.IsSpecialBuild)
                    return false;
                else
                    return true;
            }
        }
		/// <summary>
        ///   this test in mainly a helper to check for feature previews in device.xml files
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
