// Stand-in for the program's native logging and assertion library (percLib32): every entry writes one line to stderr.
using System;

namespace Perception.Win32
{
	public static class percLib32
	{
		public enum PercLogCategory
		{
			Info,
			USER,
			Warning,
			Error,
		}

		public enum PercSeverity
		{
			INFO,
			WARN,
			ERR,
			percFatal,
		}

		public static void PERC_LOG(string strMessage, PercLogCategory category = PercLogCategory.Info)
		{
			Write(category.ToString(), strMessage);
		}

		public static void PERC_LOG(string strSource, string strMessage, PercLogCategory category = PercLogCategory.Info)
		{
			Write(category.ToString(), strSource + ": " + strMessage);
		}

		public static void PERC_ASSERT(bool bCondition, string strMessage, PercSeverity severity = PercSeverity.ERR)
		{
			if (!bCondition)
			{
				Write("ASSERT " + severity, strMessage);
			}
		}

		public static void PERC_ASSERT_ERROR(bool bCondition, string strMessage = "")
		{
			PERC_ASSERT(bCondition, strMessage, PercSeverity.ERR);
		}

		public static void PERC_ASSERT_WARNING(bool bCondition, string strMessage = "")
		{
			PERC_ASSERT(bCondition, strMessage, PercSeverity.WARN);
		}

		public static void PERC_ASSERT_INFO(bool bCondition, string strMessage = "")
		{
			PERC_ASSERT(bCondition, strMessage, PercSeverity.INFO);
		}

		public static void PERC_ASSERT_FAILURE_MSG(string strMessage)
		{
			Write("ASSERT", strMessage);
		}

		public static void PERC_ASSERT_FAILURE_EXCEPTION(Exception exception)
		{
			Write("ASSERT", exception == null ? "" : exception.ToString());
		}

		static void Write(string strCategory, string strMessage)
		{
			Console.Error.WriteLine("[percLib32 {0}] {1}", strCategory, strMessage);
		}
	}
}
