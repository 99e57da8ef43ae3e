/*
 * Sends text lines to a waiting program over a local named pipe whose name comes from the
 * NAMED_PIPE setting. If no server answers within the connect timeout, the failure is reported and
 * the writer stays null, so every later Send does nothing.
 */
using System;
using System.IO.Pipes;
using System.IO;

using Perception.Win32;

using PerceptionAccessToSqlCompactConverter.Properties;

namespace AccessToSqlCompactConverter.IPC
{
    public class IPC
    {
        private NamedPipeClientStream m_PipeClient      = null;
        private StreamWriter m_MessageWriter            = null;
        private object thisLock                         = new object();

        public IPC()
        {
            try
            {
                m_PipeClient        = new NamedPipeClientStream(".", Settings.Default.NAMED_PIPE, PipeDirection.InOut);

                // Connect waits at most 100 milliseconds and throws TimeoutException if no server
                // answers, which lands in the catch below.
                if (!m_PipeClient.IsConnected)
                    m_PipeClient.Connect(100);

                if (m_PipeClient.IsConnected)                
                    {
                    m_MessageWriter = new StreamWriter(m_PipeClient);
                    // AutoFlush pushes each line into the pipe as soon as it is written.
                    m_MessageWriter.AutoFlush = true;
                    }
            }
            catch(Exception ex)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
                Console.WriteLine(ex.Message);
                if (m_PipeClient != null)
                    m_PipeClient.Close();
            }
        }
        ~IPC() 
        {
            m_PipeClient.Close();
        }

        public void Send(string message) 
        {
            // The lock stops lines sent from different threads, such as the conversion thread,
            // from interleaving.
            lock (thisLock)
            {
                
                try
                {
                    if (m_MessageWriter != null)
                        m_MessageWriter.WriteLine(message);
                }
                catch (Exception ex) { percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex); }
            }
        }
    }
}
