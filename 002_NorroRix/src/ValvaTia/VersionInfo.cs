using System.Diagnostics;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

//
// WARNING: Auto-generated file, do not edit
//

namespace ValvaTia
{
    [ExcludeFromCodeCoverage]
    internal class VersionInfo
    {
        public const string AsmBuildDay = "18215";
        public const string AsmBuildTime = "1353";
        public const string AsmBuildCompany = "SELDAVIK";
        public const string AsmBuildYear = "2018";
        public const string AsmTfsBuildNumber = "Perception_18215.102";
        public const string AsmTfsBranch = " Main";

        /// <summary>
        /// Returns true, if this assembly is release version.
        /// </summary>
        public static bool IsReleasedVersion
        {
            get
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                return (false == info.IsPrivateBuild && 
                        false == info.IsPreRelease && 
                        false == info.IsSpecialBuild);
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
