namespace SELDAVIKReporting
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Log of the cloud tools: writes each entry as one time-stamped line to the standard error stream
    /// </summary>
    public class SELDAVIKLogger
    {
        private static readonly SELDAVIKLogger instance = new SELDAVIKLogger();

        /// <summary>
        /// The one logger of the process
        /// </summary>
        public static SELDAVIKLogger Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Logs an informational message
        /// </summary>
        /// <param name="message"></param>
        public void LogMessage(string message)
        {
            Write("INFO", message);
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        /// <param name="message"></param>
        public void LogError(string message)
        {
            Write("ERROR", message);
        }

        private void Write(string level, string message)
        {
            Console.Error.WriteLine("{0} {1} {2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), level, message);
        }
    }
}
