/*
 * Holds one process-wide Common API system object behind a lazily created, lock-protected
 * singleton. The first Instance access installs an assembly resolver for the duration of
 * construction. The resolver loads the wrapper's dependencies from a CommonApi subfolder that
 * matches the process bitness. DestroyInstance disposes the system and clears the singleton, so a
 * later access builds a new one; CreateInstance installs an instance around a supplied system
 * instead. The system is kept only if a startup check on the executable path passes; otherwise
 * CommonApiEnvironment returns null.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using Perception.Win32;
using APIWrapper = Perception.CommonApi.APIWrapper;

namespace Perception.Driver.CommonApi
{
    //  Singelton that contains one unmanaged SYSTEM instance.
    public class WCommonApiFactory : IDisposable
    {
        /// <summary>
        /// Null when Initialize fails or after Dispose; callers reach it through
        /// CommonApiEnvironment.
        /// </summary>
        private APIWrapper.Interfaces.ISystem m_System;

        private static WCommonApiFactory m_Instance = null;

        /// <summary>
        /// Serializes creation, replacement and destruction of the singleton.
        /// </summary>
        private static object s_lock = new object();

        public static WCommonApiFactory Instance
        {
            get
            {                
                // The unlocked test skips locking once an instance exists; the locked test below
                // stops two threads from both constructing one.
                if (m_Instance == null)
                {
                    lock (s_lock)
                    {
                        if (m_Instance == null)
                        {
                            //Subscribe to AssemblyResolve
                            AppDomain currentDomain = AppDomain.CurrentDomain;
                            try
                            {
                                // Hooked only around construction, so loading WSystem and its
                                // dependencies can be redirected to the driver's CommonApi folder.
                                currentDomain.AssemblyResolve += new ResolveEventHandler(currentDomain_AssemblyResolve);
                                // If the constructor throws, the finally block still unhooks the
                                // resolver and the instance stays null, so the next access tries
                                // again.
                                m_Instance = new WCommonApiFactory();
                            }
                            finally
                            {
                                //Make sure to unsubscribe afterwards. Nothing is potentially resolved anymore that way.
                                //Any mschine trying to load wsoft libraries dynamically afterwards would fail
                                currentDomain.AssemblyResolve -= new ResolveEventHandler(currentDomain_AssemblyResolve);
                            }
                        }
                    }
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Maps a requested assembly to &lt;driver
        /// folder&gt;\[Drivers\]CommonApi\&lt;x86|x64&gt;\&lt;simple name&gt;.dll and loads it if
        /// the file exists; otherwise it returns null and normal resolution failure follows.
        /// </summary>
        static Assembly currentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {            
            Assembly selfAssembly = Assembly.GetAssembly(typeof(APIWrapper.WSystem));
            string driverLocation = Path.GetDirectoryName(selfAssembly.Location);

            string wSoftAsmDLLName = GetAssemblyFileName(args.Name);

            string x86_64 = "x86";
            // IntPtr.Size is 8 in a 64-bit process, which selects the x64 folder; 4 keeps x86.
            if (IntPtr.Size == 8)
            {
                x86_64 = "x64";
            }
            
            string commonApiAssemblyLocation = string.Empty;
            
            //In PerceptionDriverServer.exe or MSIPRun.exe we are all dumped in the same folder. Without a subfolder.
            if (driverLocation.ToLower().EndsWith("drivers"))
            {
                commonApiAssemblyLocation = Path.Combine(driverLocation, "CommonApi", x86_64, wSoftAsmDLLName + ".dll");
            }
            else
            {
                commonApiAssemblyLocation = Path.Combine(driverLocation, "Drivers", "CommonApi", x86_64, wSoftAsmDLLName + ".dll");
            }
            if (File.Exists(commonApiAssemblyLocation))
            {
                return Assembly.LoadFrom(commonApiAssemblyLocation);
            }

            return null;
        }

        /// <summary>
        /// Takes the fourth comma-separated part from the end, which is the simple name in a full
        /// display name of name, version, culture and token. With fewer than four parts it returns
        /// null, the file name becomes just ".dll" and the lookup normally finds nothing.
        /// </summary>
        static string GetAssemblyFileName(string fullAssemblyName)
        {
            if(string.IsNullOrEmpty(fullAssemblyName))
            {
                return null;
            }

            string[] strs = fullAssemblyName.Split(',');
            if(strs != null && strs.Length >= 4)
            { 
                return strs[strs.Length - 4].Trim();
            }
            return null;            
        }

        static Version GetAssemblyVersion(string fullAssemblyName)
        {
            if(string.IsNullOrEmpty(fullAssemblyName))
            {
                return null;
            }

            int pos = fullAssemblyName.IndexOf(',');
            Version ret = null;
            if(pos >= 0)
                ret = new Version(fullAssemblyName.Substring(pos + 1));
            return ret;
        }        
        /// <summary>
        /// With no instance it only clears the field; afterwards the next Instance access builds a
        /// fresh system.
        /// </summary>
        public static void DestroyInstance()
        {
            lock (s_lock)
            {
                if (m_Instance != null)
                {
                    m_Instance.Dispose();
                }
                m_Instance = null;
            }
        }

        /// <summary>
        /// Returns false when the executable path or its directory is empty, and then the
        /// constructors leave the system uncreated.
        /// </summary>
        private bool Initialize()
        {
            Trace.TraceInformation("CommonApi driver loaded");
            Dictionary<string, string> fileVersions = new Dictionary<string, string>();

            string strExePath = System.Windows.Forms.Application.ExecutablePath;

            if (string.IsNullOrEmpty(strExePath))
            {
                Trace.TraceError("WCommonApiFactory: No executable path found");
                return false;
            }

            strExePath = Path.GetDirectoryName(strExePath);

            if (string.IsNullOrEmpty(strExePath))
            {
                Trace.TraceError("WCommonApiFactory: No directory name path found");
                return false;
            }

            string info = string.Empty;
            foreach (KeyValuePair<string, string> kv in fileVersions)
                info += string.Format("Using {0} version: {1}{2}",
                                      kv.Key,
                                      kv.Value,
                                      Environment.NewLine);

            Trace.TraceInformation(info);

            return true;
        }

        /// <summary>
        /// Used by CreateInstance to wrap a supplied system; Initialize still decides whether that
        /// system is kept.
        /// </summary>
        private WCommonApiFactory(APIWrapper.Interfaces.ISystem system)
        {
            if (Initialize())
            {
                m_System = system;
            }
        }

        /// <summary>
        /// Creates the real wrapper system while the resolver hooked in Instance is still active.
        /// </summary>
        private WCommonApiFactory()
        {
            if (Initialize())
            {
                m_System = new APIWrapper.WSystem();
            }
        }
        
        private void AddFileVersion(Dictionary<string, string> fileVersions, string strExePath, string fileName)
        {
            string fullDLLPath = Path.Combine(strExePath, fileName);
            fileVersions.Add(fullDLLPath, GetFileVersion(fullDLLPath));
        }

        /// <summary>
        /// Returns a message instead of a version when the file is missing, and "Unknown" when
        /// reading the version information throws.
        /// </summary>
        private string GetFileVersion(string strFileName)
        {
            if (!File.Exists(strFileName))
                return string.Format("File {0} does not exist", strFileName);

            string strFileVersion = "Unknown";
            try
            {
                FileVersionInfo vi = FileVersionInfo.GetVersionInfo(strFileName);
                if (vi != null)
                    strFileVersion = vi.FileVersion;
            }
            catch (Exception exc)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(exc);
            }

            return strFileVersion;
        }

        /// <summary>
        /// The setter swaps the system without disposing the previous one.
        /// </summary>
        public APIWrapper.Interfaces.ISystem CommonApiEnvironment
        {
            get
            {
                return m_System;
            }
            set
            {
                m_System = value;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The field is cleared before disposing, so a second Dispose finds null and does nothing,
        /// and the property no longer hands out the disposed system.
        /// </summary>
        private void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                IDisposable disp = m_System as IDisposable;
                m_System = null;
                if (disp != null)
                    disp.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Replaces any current instance under the lock, without the assembly resolver; the
        /// replaced instance is not disposed here.
        /// </summary>
        internal static void CreateInstance(APIWrapper.Interfaces.ISystem system)
        {
            lock (s_lock)
            {
                m_Instance = new WCommonApiFactory(system);
            }
        }
    }
}
