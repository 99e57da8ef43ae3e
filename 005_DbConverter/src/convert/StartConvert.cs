/*
 * Drives one run from the values passed to its constructor. It checks them, opens the pipe
 * connection and the optional log, and then does one of two things: it starts an Access-to-compact
 * conversion on a worker thread, or it merges the groups and sensors of one compact database into
 * another. Every converter or merger event becomes a text line that goes to both the pipe and the
 * log buffer. The buffer reaches disk only when the conversion-finished or merge-finished event
 * arrives, and that event also clears the stored paths, so the log file stays empty if a run never
 * finishes.
 */
using System;
using System.Linq;
using System.Text;
using Logging;

using DbConverter;
using DbConverter.AccessToSqlCompactConverter;

using System.Threading;
using Logging;
using AccessToSqlCompactConverter.IPC;
using Perception.Win32;

using PerceptionAccessToSqlCompactConverter.Properties;

using DatabaseMerging;

namespace convert
{
    /// <summary>
    /// All work starts from the constructor and there is no other public member, so a caller
    /// creates one instance per run and gets results only through the pipe and the log.
    /// </summary>
    public class StartConvert
    {
        private string m_AccessPath         = string.Empty;
        private DbConverter.Dbconverter converter;
        private string m_CompactPath        = string.Empty;
        private string m_AccessProvider     = string.Empty;
        private string m_Logfile            = string.Empty;
        /// <summary>
        /// Counts RowInserted events since the last TableDataInserted event. Together with
        /// InsertionErrors it forms the per-table summary, and both are reset to zero after each
        /// summary.
        /// </summary>
        private int rowCounter              = 0;           
        private int InsertionErrors = 0;

        /// <summary>
        /// Parsed from the MergeProbes argument; MergeDatabases does nothing unless this is true.
        /// </summary>
        private bool m_MergeProbes          = false;
        private string m_ProbesPath         = string.Empty;

        private IPC m_IPC                   = null;
        private DatabaseMerger m_ProbeMerger = null;
        private Log m_Log                   = null;
        private Thread m_Thread             = null;

        /// <summary>
        /// Order matters here: values are checked before the pipe and log exist, and events are
        /// hooked before Convert starts the worker thread. A non-blank AccessPath selects
        /// conversion; otherwise CompactPath (receiving) and ProbesPath (giving) are passed to the
        /// merge.
        /// </summary>
        public StartConvert(string AccessPath,string CompactPath,string AccessProvider,string logfile,
            string MergeProbes,string ProbesPath)
        {
            m_AccessPath                 = AccessPath;
            m_CompactPath                = CompactPath;
            m_AccessProvider             = AccessProvider;
            m_Logfile                    = logfile;     
            try 
            {
                // Convert.ToBoolean accepts "true" or "false" in any case and returns false for
                // null. Any other text throws FormatException, which is reported and leaves the
                // flag false.
                m_MergeProbes = System.Convert.ToBoolean(MergeProbes);
            }
            catch (Exception  ex) 
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
            }
            
            m_ProbesPath                 = ProbesPath;

            // When ValidateValues fails, the constructor returns before creating the pipe or the
            // log, leaving the object idle.
            if (!ValidateValues())
                return;

            m_IPC = new IPC();
           
            // ValidateValues has already set m_Logfile to null when it was blank, so only a real
            // name creates a log. ValidateLogFile may replace that name with a time-stamped one.
            if (!string.IsNullOrEmpty(m_Logfile))
                m_Log = new Log(ValidateLogFile(m_Logfile));
            
            // Trim runs before the emptiness test, so a path of only spaces counts as empty.
            if (!string.IsNullOrEmpty(AccessPath) && !string.IsNullOrEmpty(AccessPath.Trim()))
            {
                // convert
                converter = new DbConverter.Dbconverter();
                //set which converter to use, mdb2sdf is for Access to Sql compact
                converter = (DbConverter.AccessToSqlCompactConverter.Mdb2Sdf)converter.CreateConverter("mdb2sdf");
                // The cast in the previous step makes converter an Mdb2Sdf, which HookEvents
                // relies on when it subscribes to ConversionFinished.
                HookEvents();
                Convert();
            }
            else
            {
                // merge databases
                MergeDatabases();
            }
        }


        /// <summary>
        /// Runs synchronously on the calling thread. Merge raises its events while it works, so the
        /// three handlers are attached first. An exception escaping Merge is reported and the run
        /// ends without a finished message.
        /// </summary>
        void MergeDatabases()
        {
            try
            {
                if (m_MergeProbes)
                {
                    m_ProbeMerger = new DatabaseMerger();

                    m_ProbeMerger.MergeError += new DatabaseMerger.MergeErrorHandler(m_ProbeMerger_MergeError);
                    m_ProbeMerger.MergeUpdate += new DatabaseMerger.MergeUpdateHandler(m_ProbeMerger_MergeUpdate);
                    m_ProbeMerger.MergeFinished += new DatabaseMerger.MergeFinishedHandler(m_ProbeMerger_MergeFinished);

                    m_ProbeMerger.Merge(m_CompactPath, m_ProbesPath);
                }
            }

            catch (Exception ex)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
            }
        }

        /// <summary>
        /// Merge errors and updates are only reported; the merger carries on with its next step
        /// after raising them.
        /// </summary>
        void m_ProbeMerger_MergeError(object sender, string message)
        {
            string messageToWrite = " Merge error :" + message + Environment.NewLine;
            
            DoLog(messageToWrite);
            m_IPC.Send(messageToWrite);
        }

        void m_ProbeMerger_MergeUpdate(object sender, string message)
        {
            string messageToWrite = " Merge update :" + message + Environment.NewLine;
            
            DoLog(messageToWrite);
            m_IPC.Send(messageToWrite); 
        }

        /// <summary>
        /// Final step of a merge: writes the buffered log to disk, clears the stored paths and
        /// detaches all three handlers. Removing a newly created delegate works because delegates
        /// compare equal when they wrap the same method on the same instance.
        /// </summary>
        void m_ProbeMerger_MergeFinished(object sender, string message)
        {
            string messageToWrite = IPCMessages.MergingFinished.ToString() + " " + message + Environment.NewLine;

            DoLog(messageToWrite);

            m_IPC.Send(messageToWrite);

            if (m_Log != null)
            {
                m_Log.WriteToFile();
                m_Log.Flush();
            }
            Empty();

            m_ProbeMerger.MergeError -= new DatabaseMerger.MergeErrorHandler(m_ProbeMerger_MergeError);
            m_ProbeMerger.MergeUpdate -= new DatabaseMerger.MergeUpdateHandler(m_ProbeMerger_MergeUpdate);
            m_ProbeMerger.MergeFinished -= new DatabaseMerger.MergeFinishedHandler(m_ProbeMerger_MergeFinished);
        }
        

        /// <summary>
        /// Connects the progress and error events of the target and source sides of the converter
        /// to the handlers below. The value-displacement handler writes only to the log, and the
        /// row-inserted handler only counts.
        /// </summary>
        void HookEvents()
        {
            converter.GetConvertToDatabase().ErrorCreatingDatabase += new ErrorCreatingDatabaseHandler(OnErrorCreatingDatabase);
            converter.GetConvertToDatabase().TableDataInserted += new TableDataInsertedHandler(OnDataInserted);
            converter.GetConvertToDatabase().InsertionError += new InsertionErrorHandler(OnInsertionError);
            converter.GetConvertToDatabase().RowInserted += new RowInsertedHandler(OnRowInserted);
            converter.GetConvertToDatabase().DatabaseCreated += new DatabaseCreatedHandler(OnDatabaseCreated);
            converter.GetConvertToDatabase().TableCreated += new TableCreatedHandler(OnTableCreated);
            converter.GetConvertToDatabase().CreationError += new CreationErrorHandler(OnCreationError);
            
            converter.GetConvertFromDatabase().SchemaTableReceived += new SchemaReceivedHandler(OnSchemaTableReceived);
            converter.GetConvertFromDatabase().TableDataReceived += new DataReceivedHandler(OnTableDataReceived);
            converter.GetConvertFromDatabase().ErrorReceivingData += new ErrorReceivingDataHandler(OnErrorReceivingData);
            converter.GetConvertFromDatabase().ErrorReceivingSchema += new ErrorReceivingSchemaHandler(OnErrorReceivingSchema);

            converter.GetConvertToDatabase().ValueDisplacement  += new ValueDisplacementHandler(OnValueDisplacement);
            ((Mdb2Sdf)converter).ConversionFinished += new ConversionFinishedHandler(OnConversionFinished);
        }

        /// <summary>
        /// Returns true when the Access path, compact path and Access provider are all non-empty,
        /// or when merging is requested and the compact path and probes path are non-empty. A
        /// blank log file name is turned into null here, which switches logging off.
        /// </summary>
        bool ValidateValues()
        {
            bool ok = false;
            string message = string.Empty;

            if (string.IsNullOrEmpty(m_Logfile)) // if string empty or null, no logging
                m_Logfile = null;
            else if (m_Logfile.Trim().Equals(string.Empty)) // if not empty and string not empty, set logging off
                m_Logfile = null;   


            if (!string.IsNullOrEmpty(m_AccessPath) && !string.IsNullOrEmpty(m_CompactPath) && !string.IsNullOrEmpty(m_AccessProvider))
                ok = true;
            else if (m_MergeProbes && !string.IsNullOrEmpty(m_CompactPath) && !string.IsNullOrEmpty(m_ProbesPath))
                ok = true;
            return ok;            
        }

        /// <summary>
        /// Appends ".sdf" when that text appears nowhere in the name: "probes" becomes
        /// "probes.sdf", while "probes.sdf.bak" stays as it is.
        /// </summary>
        private string ValidateName(string name)
        {
            string ret = name;
            if (!ret.Contains(".sdf"))
                ret += ".sdf";

            return ret;
        }

        /// <summary>
        /// Resets the paths, log name and provider after a run finishes; it leaves the counters,
        /// the log and the pipe as they are.
        /// </summary>
        void Empty()
        {
            m_AccessPath         = string.Empty;
            m_CompactPath        = string.Empty;
            m_Logfile            = string.Empty;
            m_AccessProvider     = string.Empty;
        }

        /// <summary>
        /// A name containing ".txt" is used as given. Any other name is replaced by the current
        /// short date and time with slashes, spaces and colons removed, followed by "log.txt".
        /// Being relative, that file is created in the working directory.
        /// </summary>
        private string ValidateLogFile(string name)
        {
            string ret = name;

            if (!name.Contains(".txt"))
            {
                ret = DateTime.Now.ToShortDateString() + DateTime.Now.ToShortTimeString();                
                ret = ret.Replace("/", "");
                char space = System.Convert.ToChar(32);
                string spaceText = space.ToString();
                ret = ret.Replace(spaceText, "");
                ret = ret.Replace(":", "");
                ret += "log.txt";
            }
            return ret;
        }

        /// <summary>
        /// Sets the source from the Access path and provider, passing two empty strings as the
        /// remaining arguments, and the target from the compact path. It then runs
        /// converter.Convert on a new thread, so the constructor returns while the conversion
        /// continues.
        /// </summary>
        void Convert()
        {
            converter.SetConvertFromConnectionString(m_AccessPath, m_AccessProvider, "", "");
            converter.SetConvertToConnectionString(m_CompactPath);

            m_Thread = new Thread(new ThreadStart(converter.Convert));
            m_Thread.Start();
        }

        /// <summary>
        /// Every handler logs through this, so a run without a log file simply drops the message
        /// here.
        /// </summary>
        void DoLog(string message)
        {
            if (m_Log != null)
                m_Log.AddMessage(message);
        }

        /// <summary>
        /// The whole buffered log is written only at this point. WriteToFile must come before
        /// Flush, because Flush clears the buffer.
        /// </summary>
        private void OnConversionFinished(object sender, bool finished)
        {
            string message = IPCMessages.ConversionFinished.ToString() + " The conversion is finished" + Environment.NewLine;
            message += Environment.NewLine;
            
            m_IPC.Send(message);
            DoLog(message);

            if (m_Log != null)
            {
                m_Log.WriteToFile();
                m_Log.Flush();
            }
            Empty();
        }

        /// <summary>
        /// Written to the log only, never to the pipe. The new and replaced values are joined with
        /// no separator between them.
        /// </summary>
        void OnValueDisplacement(object sender, string tableName, string columnName, string msg, object newvalue, object replacedvalue)
        {
            string message = "Value displacement in column '" + columnName + "' of table '" + tableName + "' " + msg + " " + Environment.NewLine;
            message += newvalue.ToString() + replacedvalue.ToString() + Environment.NewLine;
            message += Environment.NewLine;

            DoLog(message);
        }

        void OnCreationError(object sender,string tablename, string columnname,string error)
        {
            string message = IPCMessages.TableCreationError.ToString() + " Table creation error in table '" + tablename + "' " + Environment.NewLine +

                "     the error is " + error + " " + Environment.NewLine;

            m_IPC.Send(message);
            DoLog(message);
        }

        /// <summary>
        /// Each insertion error is sent at once and also counted, so the next table summary reports
        /// how many rows of that table failed.
        /// </summary>
        void OnInsertionError(object sender, string tablename, string rowname ,string columnname,string error)
        {
            string message = string.Empty;

            message += IPCMessages.TableInsertionError + " Insertion error in table '" + tablename + "'   " + rowname + Environment.NewLine +
                 "     The error is " + error + " " + Environment.NewLine;
            
            m_IPC.Send(message);
            DoLog(message);

            InsertionErrors++;
        }

        void OnErrorCreatingDatabase(object sender, string connectionstring, string error)
        {
            string message = string.Empty;
            message = message + "Error creating database '" + connectionstring + "'" + Environment.NewLine +
                " the error is " + error + " " + Environment.NewLine;
            m_IPC.Send(message);
            DoLog(message);
        }

        void OnErrorReceivingData(object sender, string tablename,string error)
        {
            string message = "Error receiving data from table '" + tablename + "'" + Environment.NewLine +
                " error: " + error + " " + Environment.NewLine;
            m_IPC.Send(message);
            DoLog(message);
        }

        void OnErrorReceivingSchema(object sender, string tablename, string error)
        {
            string message = "Error receiving schema from: " + tablename + " error: " + error + " " + Environment.NewLine;
            m_IPC.Send(message);
            DoLog(message);
        }

        void OnTableCreated(object sender, string tablename)
        {
            string message = "Table created with name '" + tablename + "' " + Environment.NewLine;
            m_IPC.Send(message);
            DoLog(message);
        }

        void OnDatabaseCreated(object sender, string connectionstring)
        {
            string message = "Database created with connectionstring '" + connectionstring + "' " + Environment.NewLine;
            m_IPC.Send(message);
            DoLog(message);
        }

        /// <summary>
        /// Emits the per-table summary from the counters gathered since the last summary and then
        /// resets both. The counts therefore assume one table's rows are all inserted before the
        /// next table's.
        /// </summary>
        void OnDataInserted(object sender, string tablename)
        {
            string message = string.Empty;
            message += Environment.NewLine;
            message = message + "Table data inserted in table '" + tablename + "'" + Environment.NewLine;
            message += "number of rows inserted " + rowCounter + Environment.NewLine;
            message += " errors during inserting:" + InsertionErrors + Environment.NewLine;

            rowCounter = 0;
            InsertionErrors = 0;
            m_IPC.Send(message);
            DoLog(message);
        }       

        /// <summary>
        /// Only counts; the total appears in the next table summary rather than being sent for each
        /// row.
        /// </summary>
        void OnRowInserted(object sender, string tablename,string rowname)
        {
            rowCounter++;
        }

        void OnSchemaTableReceived(object sender, string tablename)
        {
            string message = string.Empty;
            message = message + "Schema of table with name '" + tablename + "' received " + Environment.NewLine;
            m_IPC.Send(message);
            DoLog(message);
        }       

        void OnTableDataReceived(object sender, string tablename, string msg)
        {
            string message = string.Empty;
            message = message + "Data of table with name '" + tablename + "' received " + msg + Environment.NewLine;
            m_IPC.Send(message);
            DoLog(message);
        }
    }
}
