/*
 * Starts the configuration application as a single instance per product version. Main first tries
 * to hand its arguments to a running instance through an IPC remoting object. If that call fails
 * and no instance holds the named mutex, this process registers itself as the IPC server, takes
 * the mutex and runs the main form. RealMain loads the options catalogue into the shared
 * m_ConfigOptions field before the form is built, then parses the command line for a file and
 * switches.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Diagnostics;
using System.Security.Permissions;

namespace ConfigurationManager
{
    class Program
    {
        #region MUTEX
        const string MUTEX_CONFIGURATION_MANAGER = "ConfigurationManager";
        static string OBJECTURI = "RemoteObject";
        /// <summary>
        /// The product version is part of the channel name, so instances of different versions
        /// never reach each other's IPC object.
        /// </summary>
        static string CHANNELNAME = String.Format("GCM_Channel_{0}",Application.ProductVersion);
        static Mutex m_ConfigurationManagerMutex = null;
        #endregion
        /// <summary>
        /// Shared catalogue, set once in RealMain;
        /// ConfigurationOptions.RecorderOptionsFromRecorder_BestMatch appends to its recorder list.
        /// </summary>
        public static ConfigurationOptions m_ConfigOptions;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string strURI = string.Format("ipc://{0}/{1}", CHANNELNAME, OBJECTURI);
            
            // Activator.GetObject only builds a proxy. The server is first contacted by the
            // InvokeExistingInstance call, which throws RemotingException when no instance is
            // listening; on success this process exits after handing its arguments over.
            DDEHandler myRemoteObject = Activator.GetObject(typeof(DDEHandler), strURI) as DDEHandler;
            try
            {
                myRemoteObject.InvokeExistingInstance(args);
            }
            catch (RemotingException)
            {
                if (ConfigurationManagerRunning())
                    return;

                RegisterApplication(args);
                return;
            }

            return;
        }

        private static void RegisterApplication(string[] args)
        {
            // Registration errors are reported but do not stop startup: the mutex is still taken
            // and the form still runs. SingleCall gives every incoming call its own new DDEHandler
            // object.
            try
            {
                #region Register to handle multiple-processes.
                // Creates an IPC server channel || System.Runtime.Remoting.Channels.Ipc.IpcChannel
                IpcChannel myIPCChannel = new IpcChannel(CHANNELNAME);

                // Register the channel so that client processes can communicate with.
                ChannelServices.RegisterChannel(myIPCChannel, false);

                // Register this service with the service name of "RemoteObject".
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(DDEHandler), OBJECTURI, WellKnownObjectMode.SingleCall);
                #endregion
            }
            catch (Exception ex)
            {
                Perception.Win32.percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
            }
            SetConfigurationManager();
            RealMain(args);

        }
        public void InvokeExistingInstance(string[] Args)
        {
            DDEHandler.ParseCommandLine(Args);
        }
        private static void RealMain(string[] args)
        {
            percExeServers.CFPServer m_FPServer = Perception.Win32.Ole32.CoCreateExecutableComObject<percExeServers.CFPServerClass,percExeServers.IFPServer>(Perception.Win32.Ole32.percExeServerGuid,"OfflineSetupFPServer.exe",true) as percExeServers.CFPServer; 
            // The server object is reset before the form is built and again after the message loop
            // ends.
            m_FPServer.Reset();
            
            // Look for configuration file next to the executable.
            // updated for Offline from OLSTools to Complete Package.
            string strConfigOptionsFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "ConfigurationOptions.xml");
            // The options file must sit next to the executable; without it a message built from
            // IDS_NO_CONFIG is shown and the program exits. A file that fails to load also ends
            // the program, after the exception has been reported.
            if (!System.IO.File.Exists(strConfigOptionsFile))
            {
                string strMessage = string.Format(Properties.Resources.IDS_NO_CONFIG,strConfigOptionsFile,Environment.NewLine);
                MessageBox.Show(strMessage);
                return;
            }
            m_ConfigOptions = ConfigurationOptions.Load(strConfigOptionsFile);
            if (m_ConfigOptions == null)
                return;
            CMainForm mainForm;

            string filename = string.Empty;
            // Arg0 - Filename _or_ /Advanced
            // Arg1 - Filename _or_ /NoHelp
            // Arg2 - Filename N/A  _or_ /NoHelp
            bool bAdvanced = false;
            bool bOverridespc = false;
            bool bHelp = true;
            // The first argument containing .pOfflineConfig or .OfflineConfig anywhere, in any
            // case, becomes the file; later such arguments are tested as switches instead.
            // Switches must equal /Advanced, /Power or /NoHelp, ignoring case, and anything else
            // is ignored. Example: /nohelp x.OfflineConfig opens that file with help off.
            foreach (string arg in args)
            {
                if (string.IsNullOrEmpty(filename) && (  arg.IndexOf(".pOfflineConfig", StringComparison.InvariantCultureIgnoreCase) >= 0
                   || arg.IndexOf(".OfflineConfig", StringComparison.InvariantCultureIgnoreCase) >= 0))
                {
                    filename = arg;
                }
                else if (String.Compare(arg, "/Advanced", true) == 0)
                {
                    bAdvanced = true;
                }
                else if (String.Compare(arg, "/Power", true) == 0)
                {
                    bOverridespc = true;
                }
                else if (String.Compare(arg, "/NoHelp", true) == 0)
                {
                    bHelp = false;
                }
            }
            mainForm = new CMainForm(filename, bAdvanced,bOverridespc,bHelp);
            Trace.TraceInformation("Registering DDEHandler");
            

            // The parser is registered before Application.Run blocks, so arguments from later
            // instances reach this form while it is open.
            DDEHandler.RegisterParser(new ConfigurationManager.IPCHandler(mainForm));
            
            Application.EnableVisualStyles();
            Application.Run((System.Windows.Forms.Form)mainForm);
            
            m_FPServer.Reset();
        }
        #region MUTEX
        internal static bool ConfigurationManagerRunning()
        {
            // True when this process already holds the mutex or another process has created it;
            // any error other than the mutex not existing is reported and treated as not running.
            if (m_ConfigurationManagerMutex != null)
                return true;
            try
            {
                Mutex myMutex = Mutex.OpenExisting(MUTEX_CONFIGURATION_MANAGER);
                if (myMutex != null)
                    return true;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
            }
            catch (Exception eX)
            {
                Perception.Win32.percLib32.PERC_ASSERT_FAILURE_EXCEPTION(eX);
            }
            return false;
        }
        internal static void SetConfigurationManager()
        {
            // If the named mutex already exists, the opened handle is kept and no new mutex is
            // made; otherwise one is created, initially owned. The static field keeps the handle
            // open for the life of the process.
            if (m_ConfigurationManagerMutex != null)
                return;
            try
            {
                m_ConfigurationManagerMutex = Mutex.OpenExisting(MUTEX_CONFIGURATION_MANAGER);
                if (m_ConfigurationManagerMutex != null)
                    return;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                
            }
            catch (Exception eX)
            {
                Perception.Win32.percLib32.PERC_ASSERT_FAILURE_EXCEPTION(eX);
            }
            try
            {
                bool bMutex;
                m_ConfigurationManagerMutex = new Mutex(true, MUTEX_CONFIGURATION_MANAGER, out bMutex);
            }
            catch (Exception eX)
            {
                Perception.Win32.percLib32.PERC_ASSERT_FAILURE_EXCEPTION(eX);
            }

        }
        #endregion
    }
}
