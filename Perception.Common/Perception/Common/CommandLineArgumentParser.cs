using System;

namespace Perception.Common
{
	/// <summary>
	/// The switches the program was started with. A switch is an argument starting with '/' or '-', its name matched
	/// without regard to case; the command line is read once, on first use.
	/// </summary>
	public static class CommandLineArgumentParser
	{
		private const string IGNORE_CHANNEL_LIMIT = "IgnoreChannelLimit";

		private static readonly string[] s_Arguments = Environment.GetCommandLineArgs();

		/// <summary>Started with /IgnoreChannelLimit: a driver connects mainframes with more channels than it supports.</summary>
		public static bool IgnoreChannelLimit
		{
			get { return HasSwitch(IGNORE_CHANNEL_LIMIT); }
		}

		private static bool HasSwitch(string strName)
		{
			// The first argument is the program itself.
			for (int i = 1; i < s_Arguments.Length; i++)
			{
				string strArgument = s_Arguments[i];
				if (strArgument.Length > 1 && (strArgument[0] == '/' || strArgument[0] == '-')
					&& string.Equals(strArgument.Substring(1), strName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
