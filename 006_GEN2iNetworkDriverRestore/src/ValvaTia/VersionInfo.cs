/*
 * Holds fixed build identification strings and two flags about the running build.
 */
#pragma warning disable 1591

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace ValvaTia
{
	[ExcludeFromCodeCoverage]
	class VersionInfo
	{
		public const string AsmBuildDay       = "18215";
		public const string AsmBuildTime      = "1353";
		public const string AsmBuildCompany   = "SELDAVIK";
		public const string AsmBuildYear      = "2018";
		public const string AsmTfsBuildNumber = "Perception_18215.102";
		public const string AsmTfsBranch      = " Main";

		public static bool IsReleasedVersion
		{
			get
			{
				FileVersionInfo exeVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
				// Reads the version resource of the entry assembly's file. The build counts as
				// released only when none of the private, pre-release or special build flags is
				// set.
				return !(exeVersionInfo.IsPrivateBuild || exeVersionInfo.IsPreRelease || exeVersionInfo.IsSpecialBuild);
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
