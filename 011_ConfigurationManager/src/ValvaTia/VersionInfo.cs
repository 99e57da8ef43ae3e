namespace ValvaTia
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// This class is for querying version information.
    /// </summary>
    [ExcludeFromCodeCoverage]
    // ReSharper disable once CheckNamespace
    // ReSharper disable once InconsistentNaming
    internal class VersionInfo
    {
        // ReSharper disable ArrangeTypeMemberModifiers
        /// <summary>
        /// This constant holds the day-serial in the format yyddd.
        /// <remarks>
        /// Holds a value similar to 14127, which represents year 2014 and doy 127 ( = 7. May 2014).
        /// </remarks>
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Own defined standard.")]
        public const string AsmBuildDay = "18215"; // yyddd

        /// <summary>
        /// This constant holds the build time in the format hhmm.
        /// <remarks>
        /// Holds a value similar to 1456, which represents the build time 
        /// </remarks>
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Own defined standard.")]
        public const string AsmBuildTime = "1353"; // hhmm

        /// <summary>
        /// This const is used to identify the build company.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Own defined standard.")]
        public const string AsmBuildCompany = "SELDAVIK";

        /// <summary>
        /// This const is used to identify the build year.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Own defined standard.")]
        public const string AsmBuildYear = "2018";

        /// <summary>
        /// Alias generated at build time.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Own defined standard.")]
        public const string AsmTfsBuildNumber = "Perception_18215.102";

        /// <summary>
        /// Branch name is needed to catch preview, fix and release builds.
        /// Contains the branch name as string. (Z.B. " Main").
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Own defined standard.")]
        public const string AsmTfsBranch = " Main";

        /// <summary>
        /// Gets a value indicating whether the current build is a released version.
        /// Reads the build quality from the assembly meta data.
        /// </summary>
        public static bool IsReleasedVersion
        {
            get
            {
                var loc = System.Reflection.Assembly.GetEntryAssembly().Location;
                var file = System.Diagnostics.FileVersionInfo.GetVersionInfo(loc);
                if (!file.IsPrivateBuild && !file.IsPreRelease && !file.IsSpecialBuild)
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
                return false;
            }
        }
    }
}
