/*
 * Collects messages in memory and writes them to one text file on demand. The constructor deletes
 * any existing file of that name and opens a new writer. AddMessage appends to a buffer,
 * WriteToFile writes the whole buffer, and Flush pushes it to disk and empties it. WriteToFile
 * followed by Flush therefore writes each message once.
 */
using System.IO;
using System.Diagnostics;
using System.Text;

namespace Logging
{
    /// <summary>
    /// Use this class to log messages to files
    /// </summary>
    public class Log
    {
        private string m_File;
        private StreamWriter m_Log;
        private StringBuilder sb;

        /// <summary>
        /// constructs a new Log object for logging purposes
        /// </summary>
        /// <param name="file">the filename to create</param>
        public Log(string file)
        {
            m_File = file;
            CreateFile(file);
            sb = new StringBuilder();
        }
        /// <summary>
        /// Add a new entry to the logfile
        /// </summary>
        /// <param name="message">string containing the message</param>
        public void AddMessage(string message)
        {
            // AppendLine adds its own line break, so a message that already ends in a newline
            // leaves a blank line in the file.
            sb.AppendLine(message);
        }
        /// <summary>
        /// writes the collected messages to the logfile
        /// </summary>
        public void WriteToFile()
        {
            m_Log.Write(this.sb.ToString());
        }
        /// <summary>
        /// flushes the logfile and clears the collected messages
        /// </summary>
        public void Flush()
        {
            m_Log.Flush();
            this.sb.Clear();
        }
        private bool OpenFile(string file)
        {
            return false;
        }
        public bool CloseFile(string file)
        {
            return false;
        }
        private void CreateFile(string file)
        {
            try
            {
                if (System.IO.File.Exists(file))
                    System.IO.File.Delete(file);
                // A relative file name is created in the current working directory.
                m_Log = new StreamWriter(file);
            }
            catch (IOException)
            {
                throw;
            }
        }
        /// <summary>
        /// Opens the log file with its associated program
        /// </summary>
        /// <param name="file">the log-file to show</param>
        public void ShowFile(string file)
        {
            // On .NET Framework ProcessStartInfo uses the shell by default, so a document path
            // opens in its associated program.
            using (Process p = new Process())
            {
                p.StartInfo = new ProcessStartInfo(file, "");
                p.Start();
            }
        }
    }
}
