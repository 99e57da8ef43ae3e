/*
 * Keeps one process-wide registry of real-time formula functions that a plugin manager finds and
 * instantiates from assemblies. The first read of Instance builds the registry under a lock: it
 * points the plugin manager at a Functions folder beside this assembly, runs a scan, then adds
 * this assembly itself and, if the file exists, one optional extension assembly from the same
 * directory. After each load step, CreateFunctionInfos asks the plugin manager only for types not
 * seen before. It wraps each instance with its assembly details, a standard flag and a license
 * flag, and files it under its lowercased name in either a licensed or an unlicensed dictionary.
 * On a name clash a standard function displaces a non-standard one and any other newcomer is
 * refused, recorded and reported; lookups and enumeration see only the licensed dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace Perception.RTFormulaDatabase.Functions
{
    using Common;
    using FormulaDatabase.Functions;
    using PluginManager;
    using Properties;
    using Win32;

    /// <summary>
    /// Enumerable over the licensed function infos; obtained only through Instance, since the
    /// constructor is private.
    /// </summary>
    public sealed class RTFunctionInfos
        : IEnumerable<IRTFunctionInfo>
    {
        #region static
        /// <summary>
        /// Volatile so that a thread which sees a non-null value in the unlocked first check of
        /// Instance also sees the fully loaded registry.
        /// </summary>
        private static volatile RTFunctionInfos g_Singleton;
        /// <summary>
        /// Guards creation in Instance; a private object, so no outside code can lock on it.
        /// </summary>
        private static object g_lock = new object();
        #endregion static

        #region RTFunctionInfo
        /// <summary>
        /// Pairs one plugin function instance with facts worked out once when it is wrapped: the
        /// assembly it came from, whether that assembly counts as standard, and whether the current
        /// security key licenses the function.
        /// </summary>
        private class RTFunctionInfo
        {
            /// <summary>
            /// Lowercased simple assembly names that count as standard without any signature check;
            /// filled once by the static constructor and compared against the candidate's
            /// lowercased name.
            /// </summary>
            private static List<string> AssemblyWhiteList = new List<string>();
            private string m_AssemblyName;
            private string m_AssemblyFile;
            static RTFunctionInfo()
            {
                AssemblyWhiteList.Add("Perception.RTFormulaDatabase".ToLowerInvariant());
            }

            /// <summary>
            /// Compares the certificate of the entry assembly, or of the calling assembly when
            /// there is no entry assembly, with the certificate of the given assembly. An unsigned
            /// file makes CreateFromSignedFile throw CryptographicException, which yields false.
            /// Any other exception is passed to the assertion helper and also yields false, so a
            /// plugin only counts as same-signed when it carries a certificate equal to the host's.
            /// </summary>
            private static bool AssemblyHasSameSignature(Assembly assembly)
            {
                try
                {
                    Assembly executingAssembly = Assembly.GetEntryAssembly();
                    if (executingAssembly == null)
                    {
                        executingAssembly = Assembly.GetCallingAssembly();
                    }
                    X509Certificate certificate = X509Certificate.CreateFromSignedFile(executingAssembly.Location);
                    X509Certificate certificateOfAssemblyToCheck = X509Certificate.CreateFromSignedFile(assembly.Location);
                    // Only a certificate with a non-zero hash code is compared; otherwise the
                    // method falls through to false.
                    if (certificate.GetHashCode() != 0)
                    {
                        return certificate.Equals(certificateOfAssemblyToCheck);
                    }
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // the assembly is not signed
                }
                catch (Exception exc)
                {
                    percLib32.PERC_ASSERT_FAILURE_EXCEPTION(exc);
                }
                return false;
            }

            /// <summary>
            /// A type is standard when its assembly name is whitelisted (case-insensitively) or its
            /// assembly is signed like the host; a null assembly is not standard.
            /// </summary>
            private bool IsStandardAssembly(Type type)
            {
                Assembly assembly = Assembly.GetAssembly(type);
                if (assembly != null)
                {
                    AssemblyName assemblyName = assembly.GetName();
                    return AssemblyWhiteList.Contains(assemblyName.Name.ToLowerInvariant()) ||
                            AssemblyHasSameSignature(assembly);
                }
                return false;
            }

            /// <summary>
            /// All flags are computed up front, so later precedence and license decisions read
            /// stored values instead of repeating the certificate and attribute checks.
            /// </summary>
            public RTFunctionInfo(IRTFunctionInfo fInfo)
            {
                Type fType = fInfo.GetType();
                RTFunctionInfos.GetAssemblyInformation(fType, out m_AssemblyName, out m_AssemblyFile);
                IsStandardFunction = IsStandardAssembly(fType);
                Info = fInfo;
                IsLicensed = IsFunctionLicensed(fType);
            }

            /// <summary>
            /// Only a FunctionLicenseAttribute declared on the type itself counts, because
            /// inherited ones are excluded. No attribute, or a first element that is not that
            /// attribute, means licensed; otherwise the attribute's RequiredOption, cast to int,
            /// must be allowed by the security key helper.
            /// </summary>
            private bool IsFunctionLicensed(Type type)
            {
                object[] customAttributes = type.GetCustomAttributes(typeof(FunctionLicenseAttribute), false);
                if (customAttributes == null)
                {
                    return true;
                }
                else if (customAttributes.Length == 0)
                {
                    return true;
                }
                else
                {
                    FunctionLicenseAttribute attribute = customAttributes[0] as FunctionLicenseAttribute;
                    if (attribute == null)
                    {
                        return true;
                    }
                    return SecurityKeyHelper.Instance.OptionAllowed((int)attribute.RequiredOption);
                }
            }

            /// <summary>
            /// Decides precedence in AddToCollection when two functions share a name.
            /// </summary>
            public bool IsStandardFunction { get; private set; }
            public IRTFunctionInfo Info { get; private set; }
            public bool IsLicensed { get; private set; }
            public string AssemblyName
            {
                get
                {
                    return m_AssemblyName;
                }
            }

            public string AssemblyFile
            {
                get
                {
                    return m_AssemblyFile;
                }
            }
        };
        #endregion RTFunctionInfo

        #region Member
        /// <summary>
        /// Plugin folder: the directory of this assembly plus "Functions".
        /// </summary>
        private String m_strFolder;
        /// <summary>
        /// Licensed functions keyed by lowercased name; the only set used by the indexer, the
        /// enumerator and IsStandardPerceptionFunction.
        /// </summary>
        Dictionary<String, RTFunctionInfo> m_FunctionInfos;
        /// <summary>
        /// Functions whose license check failed, kept under the same keys so their types count as
        /// inspected and clashes among them are still detected.
        /// </summary>
        Dictionary<String, RTFunctionInfo> m_UnlicensedFunctionInfos;
        PluginManager<IRTFunctionInfo> m_PluginManager = null;
        /// <summary>
        /// Types refused on a name clash; added to the inspected list so later loads neither
        /// re-create nor report them again.
        /// </summary>
        List<Type> m_RefusedTypes = new List<Type>();
        #endregion Member

        #region CTor
        /// <summary>
        /// Both dictionaries exist before the plugin manager is set up, because every load step
        /// writes into them.
        /// </summary>
        private RTFunctionInfos()
        {
            m_strFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            m_strFolder = Path.Combine(m_strFolder, "Functions");
            m_FunctionInfos = new Dictionary<string, RTFunctionInfo>();
            m_UnlicensedFunctionInfos = new Dictionary<string, RTFunctionInfo>();
            InitPluginManager();
        }

        /// <summary>
        /// Returns at once if a manager already exists, so repeated calls keep the first
        /// configuration. Registers the two callbacks the manager uses to decide on a public key
        /// check and an assembly license check.
        /// </summary>
        private void InitPluginManager()
        {
            if (m_PluginManager != null)
                return;
            m_PluginManager = new PluginManager<IRTFunctionInfo>(m_strFolder);
            m_PluginManager.UseAppDomain = false;
            m_PluginManager.PublicKeyCheckNeeded = new Delegates.BoolDelegate(KeyCheck);
            m_PluginManager.AssemblyCheckNeeded = new Delegates.BoolDelegate(AssemblyCheck);
        }

        /// <summary>
        /// Assembly-level counterpart of IsFunctionLicensed. Data that is not an Assembly passes,
        /// and so does an assembly without a FunctionLicenseAttribute; otherwise the attribute's
        /// required option must be allowed by the security key.
        /// </summary>
        private bool AssemblyCheck(object Data)
        {
            Assembly ass = Data as Assembly;
            if (ass == null)
                return true;
            object[] atts = ass.GetCustomAttributes(typeof(FunctionLicenseAttribute), false);
            if (atts == null)
                return true;
            if (atts.Length == 0)
                return true;
            FunctionLicenseAttribute att = atts[0] as FunctionLicenseAttribute;
            if (att == null)
                return true;
            return SecurityKeyHelper.Instance.OptionAllowed((int)att.RequiredOption);
        }

        /// <summary>
        /// Returns true, requesting the public key check, exactly when security-key option 256 is
        /// not allowed; with that option granted the check is skipped.
        /// </summary>
        private bool KeyCheck(object Data)
        {
            return !SecurityKeyHelper.Instance.OptionAllowed(256);
        }
        #endregion CTor

        #region implementation of IEnumerable<IFunctionInfo>

        /// <summary>
        /// Loads one assembly file through the plugin manager, then registers whatever new function
        /// types it exposes; ignored when no manager exists.
        /// </summary>
        public void Add(string Filename)
        {
            if (m_PluginManager == null)
                return;
            m_PluginManager.LoadAssembly(Filename);
            CreateFunctionInfos();
        }

        /**
          Indexer to get the function info object of the function with the given name.
          If there is no function with that name, the indexer returns NULL.

          @param FunctionName
            The name of the function for which we want to find the function info object.
            The function comparison is ignoring to ignore the case of the function name,
            so the search is case-insensitive.
       */
        public IRTFunctionInfo this[string FunctionName]
        {
            // Returns null for a null or empty name, an unknown name, or a name registered only as
            // unlicensed. Example: "FilterBesselBP" and "filterbesselbp" both become the key
            // "filterbesselbp".
            get
            {
                if (m_FunctionInfos == null || String.IsNullOrEmpty(FunctionName))
                    return null;
                string key = GetKey(FunctionName);
                if (m_FunctionInfos.ContainsKey(key))
                {
                    return m_FunctionInfos[key].Info;
                }
                return null;
            }
        }

        /// <summary>
        /// Looks up by the function's name, not by the object, so it reports the flag of whichever
        /// function currently owns that name; null or an unknown name gives false.
        /// </summary>
        public bool IsStandardPerceptionFunction(IRTFunctionInfo f)
        {
            if (f != null)
            {
                string key = GetKey(f);
                if (m_FunctionInfos.ContainsKey(key))
                {
                    return m_FunctionInfos[key].IsStandardFunction;
                }
            }
            return false;
        }
        #endregion implementation of IEnumerable<IFunctionInfo>

        /// <summary>
        /// Double-checked locking: the second null test stops a thread that waited on the lock from
        /// building a second registry. Load completes before the instance is published, so readers
        /// never see a partly filled registry.
        /// </summary>
        public static RTFunctionInfos Instance
        {
            get
            {
                if (g_Singleton == null)
                {
                    lock (g_lock)
                    {
                        if (g_Singleton == null)
                        {
                            RTFunctionInfos instance = new RTFunctionInfos();
                            instance.Load();
                            g_Singleton = instance;
                        }
                    }
                }
                return g_Singleton;
            }
        }

        /// <summary>
        /// Order matters when two standard functions clash, because the one registered first keeps
        /// the name: the folder scan runs first, then this assembly, then the optional extension
        /// assembly.
        /// </summary>
        private void Load()
        {
            if (m_PluginManager == null)
                return;
            // Runs the plugin manager's folder scan with this search pattern before any assembly
            // is added by path.
            Load("*.invalidextension");

            // always add self! (Functions defined in here are always loaded)
            Add(Assembly.GetExecutingAssembly().Location);

            // optional extension functions
            string f = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Optional extension assembly in the same directory; skipped when the file is missing.
            f = Path.Combine(f, "QUAVEFEN_RTFunctions.dll");

            if (File.Exists(f))
            {
                Add(f);
            }
        }

        /// <summary>
        /// Sets the plugin manager's search pattern, starts it, then registers any new function
        /// types it produced.
        /// </summary>
        private void Load(string Extension)
        {
            if (m_PluginManager == null)
                return;
            m_PluginManager.SearchPattern = Extension;
            m_PluginManager.Start();

            CreateFunctionInfos();
        }

        /// <summary>
        /// Keys are the lowercased name, which makes every lookup and clash check case-insensitive.
        /// </summary>
        private static string GetKey(string functionName)
        {
            return functionName.ToLower();
        }

        private static string GetKey(IRTFunctionInfo fInfo)
        {
            return GetKey(fInfo.Name);
        }

        private int Count()
        {
            if (m_FunctionInfos == null)
                return 0;
            return m_FunctionInfos.Count;
        }

        /// <summary>
        /// Re-creates the licensed dictionary if it is null, then takes instances for types not yet
        /// inspected, wraps each one and files it by its license flag. A name that is already taken
        /// goes through the clash rules of AddToCollection.
        /// </summary>
        private void CreateFunctionInfos()
        {
            if (m_FunctionInfos == null)
            {
                m_FunctionInfos = new Dictionary<string, RTFunctionInfo>();
            }
            ReadOnlyCollection<IRTFunctionInfo> fInfos = CreateMissingFunctionInfos();
            foreach (IRTFunctionInfo fInfo in fInfos)
            {
                string key = GetKey(fInfo);
                RTFunctionInfo info = new RTFunctionInfo(fInfo);

                if (!info.IsLicensed)
                {
                    AddToCollection(m_UnlicensedFunctionInfos, key, info);
                }
                else
                {
                    AddToCollection(m_FunctionInfos, key, info);
                }
            }
        }

        /// <summary>
        /// Clash rules, traced: a free key means the entry is added. An existing non-standard "foo"
        /// met by a new standard "foo" is replaced, and the old entry is reported as removed. In
        /// every other clash (both standard, both non-standard, or existing standard and new
        /// non-standard) the newcomer is reported as not loaded and the existing entry stays.
        /// </summary>
        private void AddToCollection(Dictionary<string, RTFunctionInfo> collection,
            string key, RTFunctionInfo newInfo)
        {
            if (!collection.ContainsKey(key))
            {
                collection.Add(key, newInfo);
                return;
            }

            if (newInfo.IsStandardFunction &&
                !collection[key].IsStandardFunction)
            {
                // A standard function takes precedence over an extension function with the same name.
                RTFunctionInfo removed = collection[key];
                collection.Remove(key);
                collection.Add(key, newInfo);
                OnFunctionRemoved(removed);
            }
            else
            {
                OnFunctionNotLoaded(newInfo);
            }
        }

        /// <summary>
        /// Gives CreateAll a filter that admits only types missing from the inspected list, so each
        /// load step instantiates new types only; without a plugin manager it returns an empty
        /// collection.
        /// </summary>
        private ReadOnlyCollection<IRTFunctionInfo> CreateMissingFunctionInfos()
        {
            if (m_PluginManager == null)
                return new ReadOnlyCollection<IRTFunctionInfo>(new List<IRTFunctionInfo>());
            List<Type> lstCurrentTypes = GetInspectedFunctionTypes();
            return m_PluginManager.CreateAll(type =>
            {
                return !lstCurrentTypes.Contains(type);
            });
        }

        /// <summary>
        /// Inspected types are the union of licensed, unlicensed and refused entries; repeats do no
        /// harm because the list is only searched with Contains.
        /// </summary>
        private List<Type> GetInspectedFunctionTypes()
        {
            List<Type> lstInspected = new List<Type>();
            foreach (RTFunctionInfo i in m_FunctionInfos.Values)
            {
                lstInspected.Add(i.Info.GetType());
            }
            
            foreach (RTFunctionInfo i in m_UnlicensedFunctionInfos.Values)
            {
                lstInspected.Add(i.Info.GetType());
            }
            lstInspected.AddRange(m_RefusedTypes);
            return lstInspected;
        }

        /// <summary>
        /// CodeBase gives the assembly location as a URI-style string; it is used only in clash
        /// messages.
        /// </summary>
        private static void GetAssemblyInformation(Type type,
            out string assemblyName,
            out string assemblyFile)
        {
            AssemblyName asn = type.Assembly.GetName();
            assemblyName = asn.Name;
            assemblyFile = asn.CodeBase;
        }

        /// <summary>
        /// Records the type before notifying, so later scans skip it. Both messages take name,
        /// category and newline; in the long text the newline placeholder appears twice to leave a
        /// blank line. Additional info goes on its own line before the notification is logged as an
        /// error.
        /// </summary>
        private void FunctionRefused(RTFunctionInfo info, string additionalInfo)
        {
            m_RefusedTypes.Add(info.Info.GetType());

            string strShortMessage = string.Format(Resources.IDS_FUNCTIONS_DUPLICATED_NAME,
                info.Info.Name,
                info.Info.Category,
                Environment.NewLine);

            string strLongMessage = string.Format("Function '{0}' from category '{1}' is not loaded due to a duplicate name conflict.{2}{2}Please contact SELDAVIK Support for assistance.",
                info.Info.Name,
                info.Info.Category,
                Environment.NewLine);
            strLongMessage += string.Format("{0}Additional Information: {1}", Environment.NewLine, additionalInfo);
            NotificationManager.NotifyUser(NotificationType.LogError,
                NotifyType.PerceptionApplication,
                Resources.IDS_CAT_FUNCTIONS,
                strLongMessage,
                strShortMessage);
        }

        /// <summary>
        /// Reports a non-standard function that lost its name to a standard one, naming the file it
        /// came from.
        /// </summary>
        private void OnFunctionRemoved(RTFunctionInfo info)
        {
            string strAdditionalInfo = string.Format("removed function '{0}', defined in {1}, in favor of standard function",
                                                    info.Info.Name,
                                                    info.AssemblyFile);
            FunctionRefused(info, strAdditionalInfo);
        }

        /// <summary>
        /// Looks up the incumbent in the dictionary matching the newcomer's license flag, which is
        /// the dictionary AddToCollection was given, so the key is present and the incumbent's file
        /// can be named.
        /// </summary>
        private void OnFunctionNotLoaded(RTFunctionInfo info)
        {
            string key = GetKey(info.Info);
            String asFile = String.Empty;
            if (!info.IsLicensed)
            {
                asFile = m_UnlicensedFunctionInfos[key].AssemblyFile;
            }
            else
            {
                asFile = m_FunctionInfos[key].AssemblyFile;
            }
            string strAdditionalInfo = string.Format("function '{0}', defined in {1}, function with this name already loaded from {2}",
                                                     info.Info.Name,
                                                     info.AssemblyFile,
                                                     asFile);
            FunctionRefused(info, strAdditionalInfo);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Yields only licensed function infos, in dictionary enumeration order; unlicensed and
        /// refused functions are never returned.
        /// </summary>
        public IEnumerator<IRTFunctionInfo> GetEnumerator()
        {
            foreach (KeyValuePair<string, RTFunctionInfo> entry in m_FunctionInfos)
            {
                yield return entry.Value.Info;
            }
            yield break;
        }
    }
}
