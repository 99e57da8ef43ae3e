using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
namespace ValvaTia
{
    /// <summary>
    /// Gets the version information of the assembly when built by the build server
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class VersionInfo
    {
        /// <summary>
        /// Assembly build day
        /// </summary>
        public const string AsmBuildDay = "18215";

        /// <summary>
        /// Assembly build time in format [HHMM]
        /// </summary>
        public const string AsmBuildTime = "1353";

        /// <summary>
        /// Assembly build company as it is defined in the ".ver"-File
        /// </summary>
        public const string AsmBuildCompany = "SELDAVIK";

        /// <summary>
        /// Assembly build year as it is defined in the ".ver"-File
        /// </summary>
        public const string AsmBuildYear = "2018";

        /// <summary>
        /// TFS build number as it is defined in the AssemblyInfo.cs file
        /// </summary>
        public const string AsmTfsBuildNumber = "Perception_18215.102";

        /// <summary>
        /// TFS branch
        /// </summary>
        public const string AsmTfsBranch = " Main";
        public static bool IsReleasedVersion
        {
            get
            {
                FileVersionInfo myFI = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                if(myFI.IsPrivateBuild == false &&
                   myFI.IsPreRelease == false &&
                   myFI.IsSpecialBuild == false)
                {
                    //is released version
                    return true;
                }

                //is test version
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
