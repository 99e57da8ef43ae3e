using System;
using Perception.Win32;

namespace Perception.Core.Diagnostics
{
    /// <summary>
    /// Writes exceptions the program catches to the program's log.
    /// </summary>
    public static class DiagnosticsLogger
    {
        public static void ReportException(Exception ex)
        {
            percLib32.PERC_LOG("DiagnosticsLogger", ex == null ? string.Empty : ex.ToString(), percLib32.PercLogCategory.Error);
        }
    }
}
