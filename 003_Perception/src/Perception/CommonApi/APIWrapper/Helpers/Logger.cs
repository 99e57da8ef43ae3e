/*
 * Sends exceptions from this layer to the percLib32 log at Error level, with the message and stack
 * trace on one line. The exception is only logged, so each caller decides whether to rethrow it.
 */
using Perception.Win32;
using System;

namespace Perception.CommonApi.APIWrapper.Helpers
{
    /// <summary>
    /// Class used for logging.
    /// If this proves to be insufficient, using a helper
    /// class just for this layer may be the better solution.
    /// </summary>
    internal static class Logger
    {
        /// <summary>
        /// Generic method used to log exceptions
        /// </summary>
        /// <param name="ex">Exception to log</param>
        internal static void LogException(Exception ex)
        {
            percLib32.PERC_LOG(String.Format("Exception occured with message {0}. Callstack {1}", ex.Message, ex.StackTrace), percLib32.PercLogCategory.Error);
        }
    }
}
