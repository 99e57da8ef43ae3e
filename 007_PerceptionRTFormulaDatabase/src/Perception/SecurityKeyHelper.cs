/*
 * Loads a native license key module through function pointers, decodes the key's data block into a
 * table of typed values, and answers license, option and expiry questions from that table.
 * GetInstance creates one helper per Prog under a static lock: InitUI binds the native exports,
 * KeyFuncInit opens a key handle, and Init reads and parses the data block into m_Data. Every
 * query, such as CheckStatus, IsDemo, OptionAllowed and GetData, reads only m_Data, so results
 * change only when Init runs again, as the optional background reader does every few minutes.
 * Network settings are static and must be set before the first instance is created. Shutdown stops
 * the reader and calls the native shutdown, while Dispose releases the key handle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Security;
using System.Runtime.InteropServices;
using System.IO;
using Perception.Common;
using Perception.Win32;
using System.Threading;

namespace Perception
{
    /// <summary>
    /// Holds per-program state: the native key handle in m_iKey, the bound native delegates, and
    /// the decoded m_Data table guarded by m_Lock.
    /// </summary>
    internal class SecurityKeyHelper : IDisposable
    {
        #region Lock Management
        /// <summary>
        /// Serializes Init against the background reader so m_Data is not replaced while it is
        /// being rebuilt; Monitor locks are reentrant, so the reader can call Init while already
        /// holding this lock.
        /// </summary>
        private object m_Lock = new object();
        #endregion

        #region Multi Instance Support
        /// <summary>
        /// One cached helper per program; an entry is added only after native binding succeeded, so
        /// a program whose creation failed is retried on later calls.
        /// </summary>
        private static Dictionary<Prog, SecurityKeyHelper> s_Instances = new Dictionary<Prog, SecurityKeyHelper>();
        private static object s_SingletonLock = new object();

        /// <summary>
        /// License server name passed to the native network call when a helper is created; set
        /// through Network.
        /// </summary>
        protected static string m_strLicenseServer = null;
        /// <summary>
        /// Null means network mode was never configured, in which case InitUI skips the native
        /// network call entirely.
        /// </summary>
        private static bool? m_bUseNetwork = null;

        public delegate void KeyErrorEventHandler(object Sender, KeyError Error, int buildFile, int buildKey);
        public event KeyErrorEventHandler KeyErrorOccured;
        private void FireKeyEvent(KeyError Error, int buildFile, int buildKey)
        {
            // Copies the delegate to a local first so a subscriber removing itself on another
            // thread between the null check and the call can't cause a NullReferenceException.
            KeyErrorEventHandler eventHandler = KeyErrorOccured;
            if (eventHandler != null)
            {
                eventHandler(this, Error, buildFile, buildKey);
            }
        }

        ///<summary>Initializes the instance for the given program and returns it, or null if initialization failed.</summary>
        internal static SecurityKeyHelper GetInstance(Prog prog)
        {
            lock (s_SingletonLock)
            {
                if (!s_Instances.ContainsKey(prog))
                {
                    SecurityKeyHelper instance = CreateInstance();

                    if (instance != null)
                    {
                        // KeyFuncInit must run before Init, since Init passes the returned handle
                        // m_iKey to KeyFuncData.
                        instance.m_iKey = instance.KeyFuncInit(prog);
                        instance.Init();
                        s_Instances.Add(prog, instance);
                    }
                }
                // Returns null when creation failed, because nothing was stored for this program.
                return s_Instances.ContainsKey(prog) ? s_Instances[prog] : null;
            }
        }

        public static SecurityKeyHelper CalibrationInstance
        { get { return GetInstance(Prog.Calibration); } }

        public static SecurityKeyHelper ExportInstance
        { get { return GetInstance(Prog.PerceptionExports); } }

        public static SecurityKeyHelper EngineeringToolingInstance
        { get { return GetInstance(Prog.EngineeringTooling); } }

        public static SecurityKeyHelper Instance
        { get { return GetInstance(Prog.Perception); } }
        #endregion

        #region Key DLL Initialization
        /// <summary>
        /// Native key handle returned by KeyFuncInit for this program; passed back into the Data,
        /// Exit, ReadData and WriteData calls.
        /// </summary>
        protected nint m_iKey = IntPtr.Zero;
        /// <summary>
        /// Decoded key values keyed by KeyInfo: int for most entries, string for the text entries,
        /// or null when a payload couldn't be decoded; rebuilt from scratch on each Init.
        /// </summary>
        private Dictionary<KeyInfo, object> m_Data;

        protected SecurityKeyHelper()
        {
        }

        private static SecurityKeyHelper CreateInstance()
        {
            return InitUI(new SecurityKeyHelper());
        }

        /// <summary>
        /// Binds the native entry points in a fixed chain: look up torterioSplashInit in the loaded
        /// UI module, call it to get a dispatcher function, then ask the dispatcher for one
        /// function pointer per KeyFunc code. Init, Exit, Data, Network and UpdateKey are required,
        /// and any missing one returns null; ShutDown, WriteData and ReadData are optional and stay
        /// null when the dispatcher returns zero. Any exception is reported as an assertion and
        /// also yields null.
        /// </summary>
        protected static SecurityKeyHelper InitUI(SecurityKeyHelper keyHelper)
        {
            try
            {
                nint torterioUI = TorterioUI.TorterioUIPtr;
                // Without the UI module none of the key functions can be reached, so creation
                // fails.
                if (torterioUI == IntPtr.Zero)
                    return null;

                const string MSICOMPONENT = "{5C836B91-80CE-11D5-8EFC-005004ED952C}";

                nint ptrKeySplashInit = Win32.Kernel32.GetProcAddress(torterioUI, "torterioSplashInit");

                TorterioSplashInitDelegate keySplashInit = keyHelper.CreateDelegate(ptrKeySplashInit, typeof(TorterioSplashInitDelegate)) as TorterioSplashInitDelegate;

                if (keySplashInit == null)
                {
                    return null;
                }

                nint ptrKeyFunction = keySplashInit(IntPtr.Zero, "SPLASH", MSICOMPONENT);

                KeyFuncDelegate keyFunction = (keyHelper.CreateDelegate(ptrKeyFunction, typeof(KeyFuncDelegate))) as KeyFuncDelegate;


                if (keyFunction == null)
                {
                    return null;
                }

                nint ptrKeyFuncInit = keyFunction(KeyFunc.Init);
                keyHelper.KeyFuncInit = (keyHelper.CreateDelegate(ptrKeyFuncInit, typeof(KeyFuncInitDelegate))) as KeyFuncInitDelegate;
                if (keyHelper.KeyFuncInit == null)
                {
                    return null;
                }

                nint ptrKeyFuncExit = keyFunction(KeyFunc.Exit);
                keyHelper.KeyFuncExit = (keyHelper.CreateDelegate(ptrKeyFuncExit, typeof(KeyFuncExitDelegate))) as KeyFuncExitDelegate;
                if (keyHelper.KeyFuncExit == null)
                {
                    return null;
                }

                nint ptrKeyFuncData = keyFunction(KeyFunc.Data);
                keyHelper.KeyFuncData = (keyHelper.CreateDelegate(ptrKeyFuncData, typeof(KeyFuncDataDelegate))) as KeyFuncDataDelegate;
                if (keyHelper.KeyFuncData == null)
                {
                    return null;
                }

                nint ptrKeyFuncNetwork = keyFunction(KeyFunc.Network);
                keyHelper.KeyFuncNetwork = (keyHelper.CreateDelegate(ptrKeyFuncNetwork, typeof(KeyFuncNetworkDelegate))) as KeyFuncNetworkDelegate;
                if (keyHelper.KeyFuncNetwork == null)
                {
                    return null;
                }

                // The network choice is applied only here, at creation, so a later Network call
                // does not affect helpers already cached.
                if (m_bUseNetwork.HasValue)
                {
                    int bEnabled = m_bUseNetwork.Value ? 1 : 0;
                    keyHelper.KeyFuncNetwork(bEnabled, m_strLicenseServer);
                }

                nint ptrKeyFuncUpdateKey = keyFunction(KeyFunc.UpdateKey);
                keyHelper.KeyFuncUpdateKey = (keyHelper.CreateDelegate(ptrKeyFuncUpdateKey, typeof(KeyFuncUpdateKeyDelegate))) as KeyFuncUpdateKeyDelegate;
                if (keyHelper.KeyFuncUpdateKey == null)
                {
                    return null;
                }

                // Optional export: a zero pointer leaves KeyFuncShutDown null, and Shutdown then
                // skips the native call.
                nint fnShutDown = keyFunction(KeyFunc.ShutDown);
                if (fnShutDown != IntPtr.Zero)
                {
                    keyHelper.KeyFuncShutDown = (keyHelper.CreateDelegate(fnShutDown, typeof(KeyFuncShutDownDelegate))) as KeyFuncShutDownDelegate;
                }

                nint ptr = keyFunction(KeyFunc.WriteData);
                if (ptr != IntPtr.Zero)
                {
                    keyHelper.KeyFuncWriteData = (keyHelper.CreateDelegate(ptr, typeof(KeyFuncWriteDataDelegate))) as KeyFuncWriteDataDelegate;
                }

                ptr = keyFunction(KeyFunc.ReadData);
                if (ptr != IntPtr.Zero)
                {
                    keyHelper.KeyFuncReadData = (keyHelper.CreateDelegate(ptr, typeof(KeyFuncReadDataDelegate))) as KeyFuncReadDataDelegate;
                }

                return keyHelper;
            }
            catch (Exception e)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(e);
                return null;
            }
        }

        /// <summary>
        /// Rebuilds m_Data from the key's data block. The native call returns an HGLOBAL that is
        /// wrapped as an IStream, which frees it on release because fDeleteOnRelease is true. The
        /// stream is copied into a managed stream and parsed as records: an Int32 length N and N
        /// skipped bytes, then an Int32 id, an Int32 count and count payload bytes. Unknown ids are
        /// skipped, known ids go through ConvertData, and parsing stops quietly at the first record
        /// that doesn't fit, keeping entries already read.
        /// </summary>
        protected void Init()
        {
            lock (m_Lock)
            {
                KeyInfo[] infos = Enum.GetValues(typeof(KeyInfo)) as KeyInfo[];
                // The table is replaced before the native call, so if no data block comes back,
                // every later query sees an empty table.
                m_Data = new Dictionary<KeyInfo, object>(infos.Length);

                nint ptrData = KeyFuncData(m_iKey, "");

                if (ptrData == IntPtr.Zero)
                {
                    return;
                }
                System.Runtime.InteropServices.ComTypes.IStream iStream = null;
                PersistStream memStream = null;
                BinaryReader binReader = null;
                try
                {
                    Win32.Ole32.CreateStreamOnHGlobal(ptrData, true, ref iStream);
                    memStream = ConvertIStreamToPersistStream(iStream);
                    binReader = new BinaryReader(memStream);
                    long available = 0;
                    // More than four bytes are needed to hold the next record's leading length.
                    while ((available = GetAvailableByteCount(memStream)) > 4)
                    {
                        int structId = binReader.ReadInt32();

                        // The check uses the count taken before the length was read. E.g. with 24
                        // bytes left and a length of 8: after the length 20 remain, after the skip
                        // 12, then id and count leave 4, so a payload count of up to 4 is
                        // accepted.
                        if (available <= structId) { return; }
                        memStream.Seek(structId, SeekOrigin.Current);

                        available = GetAvailableByteCount(memStream);
                        if (available <= 8) { return; }
                        int id = binReader.ReadInt32();
                        int count = binReader.ReadInt32();

                        available = GetAvailableByteCount(memStream);
                        if (available < count) { return; }
                        if (Enum.IsDefined(typeof(KeyInfo), id) == false)
                        {
                            memStream.Seek(count, SeekOrigin.Current);
                            continue;
                        }

                        KeyInfo info = (KeyInfo)id;
                        byte[] bytes = binReader.ReadBytes(count);
                        m_Data[info] = ConvertData(info, bytes);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are reported as assertions, and entries parsed before the failure
                    // stay in m_Data.
                    percLib32.PERC_ASSERT_FAILURE_EXCEPTION(e);
                }
                finally
                {
                    if (binReader != null)
                    {
                        binReader.Close();
                    }
                    if (memStream != null)
                    {
                        memStream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Wait bounds in minutes for the reader; Random.Next excludes the upper bound, so waits
        /// are 1 to 5 minutes.
        /// </summary>
        private const int MIN_READ_WAIT = 1;
        private const int MAX_READ_WAIT = 6;
        /// <summary>
        /// Shared by all instances: one reader handle and one stop flag, which Shutdown clears to
        /// end the loop.
        /// </summary>
        private static Thread m_Reader = null;
        private static bool m_bRead = true;
        /// <summary>
        /// Starts a background thread that periodically reloads m_Data and checks validity, firing
        /// KeyErrorOccured on failure. Each pass waits a random 1 to 5 minutes, polling the stop
        /// flag once per second so that Shutdown's Join returns within about a second. If network
        /// mode reports no license, up to three consecutive passes retry after a sixth of the
        /// normal wait without checking validity; after that, or on any pass without that failure,
        /// CheckValidity runs and the retry count resets.
        /// </summary>
        public void StartRandomReader()
        {
            Thread reader = new Thread(new ThreadStart(() =>
            {
                int retryCount = 0;
                bool bRetry = false;
                while (true)
                {
                    try
                    {
                        // Reseeded on each pass from the seconds elapsed so far today.
                        Random rand = new Random((int) DateTime.Now.TimeOfDay.TotalSeconds);
                        // E.g. Next returns 3: 3 * 60 * 1000 = 180000 ms, and a retry pass waits
                        // 180000 / 6 = 30000 ms.
                        int iWait = rand.Next(MIN_READ_WAIT, MAX_READ_WAIT) * 60 * 1000;
                        if (bRetry)
                        {
                            iWait /= MAX_READ_WAIT;
                            bRetry = false;
                        }
                        Stopwatch wait = Stopwatch.StartNew();
                        while (m_bRead && wait.ElapsedMilliseconds < iWait)
                        {
                            Thread.Sleep(1000);
                        }
                        if (!m_bRead)
                        {
                            break;
                        }
                        lock (m_Lock)
                        {
                            Init();
                            // retryCount reaches 3 after three failing passes; a fourth failure
                            // leaves bRetry false, so validity is checked and the error event
                            // fires.
                            if (NetworkLicenseFailure() && retryCount < 3)
                            {
                                bRetry = true;
                                ++retryCount;
                            }
                        }

                        if (!bRetry)
                        {
                            retryCount = 0;
                            KeyError error = KeyError.NoError;
                            int buildFile, buildKey;
                            CheckValidity(true, out error, out buildFile, out buildKey);
                        }
                    }
                    catch (Exception e)
                    {
                        percLib32.PERC_ASSERT_FAILURE_MSG(String.Format("{0}::RandomReader failed with exception: {1}{2}{3}", typeof(SecurityKeyHelper).Name, e, Environment.NewLine, e.StackTrace));
                        // An exception also shortens the next wait but does not count toward the
                        // three retries.
                        bRetry = true;
                    }
                }
            }));
            m_Reader = reader;
            reader.Name = "Thread_" + typeof(SecurityKeyHelper).Name + ".RandomRead";
            // A background thread does not keep the process alive if Shutdown is never called.
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// True only when network mode was explicitly enabled and the decoded status is NoLicense.
        /// </summary>
        private bool NetworkLicenseFailure()
        {
            if (m_bUseNetwork.HasValue && m_bUseNetwork.Value)
            {
                KeyStatus status;
                KeyExpiration expiration;
                int buildFile, buildKey;
                CheckStatus(out status, out expiration, out buildFile, out buildKey);
                if (status == KeyStatus.NoLicense)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the Status entry from m_Data. A missing or non-int entry leaves the defaults
        /// Successful and None, so an empty table reports success; an int that isn't a KeyStatus
        /// member becomes NoLicense after a trace line. This implementation leaves Expired,
        /// buildFile and buildKey at their defaults; overrides can set them.
        /// </summary>
        internal virtual void CheckStatus(out KeyStatus Status, out KeyExpiration Expired, out int buildFile, out int buildKey)
        {
            Status = KeyStatus.Successful;
            Expired = KeyExpiration.None;
            buildFile = 0;
            buildKey = 0;
            object data = this.GetData(KeyInfo.Status);
            if (data == null || (data is int) == false)
            {
                return;
            }

            int iStatus = (int)data;
            if (Enum.IsDefined(typeof(KeyStatus), iStatus))
            {
                Status = (KeyStatus)iStatus;
                return;
            }

            Trace.WriteLine(String.Format("Unknown license status {0}", iStatus));
            Status = KeyStatus.NoLicense;
        }

        /// <summary>
        /// Demo and beta are bits of the ProgramData mask; a missing or non-int entry counts as
        /// neither.
        /// </summary>
        internal bool IsDemo()
        {
            object data = this[KeyInfo.ProgramData];
            if (!(data is int))
                return false;

            int iOption = (int)data;
            return (iOption & (int)PerceptionOptions.Demo) == (int)PerceptionOptions.Demo;
        }

        internal bool IsBeta()
        {
            object data = this[KeyInfo.ProgramData];
            if (!(data is int))
                return false;

            int iOption = (int)data;
            return (iOption & (int)PerceptionOptions.Beta) == (int)PerceptionOptions.Beta;
        }

        /// <summary>
        /// Any nonzero int in EngineeringKey counts as an engineering key.
        /// </summary>
        internal bool IsEngineering()
        {
            object data = this[KeyInfo.EngineeringKey];
            if (!(data is int))
                return false;

            int iOption = (int)data;
            return iOption != 0;
        }

        /// <summary>
        /// Expiration is tested before status, so an expired key is reported as Expired even if its
        /// status is also bad; KeyErrorOccured fires only when FireEvent is true.
        /// </summary>
        public bool CheckValidity(bool FireEvent, out KeyError Error, out int buildFile, out int buildKey)
        {
            Error = KeyError.NoError;
            KeyStatus status = KeyStatus.Successful;
            KeyExpiration expiration = KeyExpiration.None;
            CheckStatus(out status, out expiration, out buildFile, out buildKey);

            if (expiration != KeyExpiration.None)
            {
                Error = KeyError.Expired;
                if (FireEvent) { FireKeyEvent(Error, buildFile, buildKey); }
                return false;
            }
            if (status != KeyStatus.Successful)
            {
                Error = KeyError.Status;
                if (FireEvent) { FireKeyEvent(Error, buildFile, buildKey); }
                return false;
            }

            return true;
        }

        public object this[KeyInfo Identifier]
        {
            get { return GetData(Identifier); }
        }

        /// <summary>
        /// Prefers the KeyID entry and falls back to Id; null when neither exists.
        /// </summary>
        internal string LicenseID
        {
            get
            {
                object o = this[KeyInfo.KeyID];
                if (o == null)
                {
                    o = this[KeyInfo.Id];
                }
                if (o == null) { return null; }
                return o.ToString();
            }
        }

        internal static bool AskStartInFreeModeWhenNoLicense { get; set; }

        /// <summary>
        /// Takes effect only for helpers created after this call, because InitUI reads these fields
        /// during creation.
        /// </summary>
        internal static void Network(bool Enabled, string LicenseServer)
        {
            m_strLicenseServer = LicenseServer;
            m_bUseNetwork = Enabled;
        }

        /// <summary>
        /// Decodes a value of the form yy * 1000 + day of year. E.g. 7100 splits into 7 and 100,
        /// giving year 2000 + 7, and adding 99 days to Jan 1 yields the 100th day of that year.
        /// </summary>
        public DateTime CalculateDate(int DateValue)
        {
            int year = DateValue / 1000;
            int daysoffset = DateValue - year * 1000;
            year += 2000;

            DateTime date = new DateTime(year, 1, 1);
            date = date.AddDays(daysoffset - 1);
            return date;
        }

        /// <summary>
        /// Inverse of CalculateDate: the year offset from 2000 times 1000, plus the day of year.
        /// </summary>
        public int CalculateDateValue(DateTime Date)
        {
            return (Date.Year - 2000) * 1000 + Date.DayOfYear;
        }

        internal bool IsRegistered()
        {
            /* if it has not been set then assume it is registered since only registered users are given a blank registration key */
            int bRegistered = 1;
            object registered = this.GetData(KeyInfo.Registered);
            if (registered != null)
            {
                bRegistered = (int)registered;
            }
            return bRegistered != 0;
        }

        /// <summary>
        /// DaysLeft counts the expiry day itself, because TimeSpan.Days truncates toward zero. An
        /// expiry 2.5 days ahead gives 2 + 1 = 3; one half a day past gives 0 + 1 = 1, so it is not
        /// yet expired; one 1.5 days past gives -1 + 1 = 0. With no Expiration entry, DaysLeft
        /// stays 0 and the method returns true.
        /// </summary>
        internal bool IsExpired(out int DaysLeft)
        {
            DaysLeft = 0;
            object expiration = this.GetData(KeyInfo.Expiration);
            if (expiration != null)
            {
                int intExpiration = (int)expiration;
                DateTime date = CalculateDate(intExpiration);
                TimeSpan diff = date.Subtract(DateTime.Now);
                DaysLeft = diff.Days + 1;
            }

            return DaysLeft <= 0;
        }

        /// <summary>
        /// Returns the string entry cut at its first NUL after position 0; a missing, non-string or
        /// empty entry gives null.
        /// </summary>
        public string GetDataAsString(KeyInfo Identifier)
        {
            string data = null;
            if (this.GetData<string>(Identifier, out data) && String.IsNullOrEmpty(data) == false)
            {
                int iIndexNull = data.IndexOf('\0');
                if (iIndexNull > 0)
                {
                    data = data.Substring(0, iIndexNull);
                }
            }
            else
            {
                data = null;
            }
            return data;
        }

        /// <summary>
        /// Typed lookup: returns false with default(T) when the entry is missing or does not hold a
        /// T.
        /// </summary>
        public bool GetData<T>(KeyInfo Identifier, out T Data)
        {
            Data = default(T);
            if (m_Data.ContainsKey(Identifier) == false)
            {
                return false;
            }

            object oData = m_Data[Identifier];

            T tData = default(T);
            if (oData is T)
            {
                tData = (T)oData;
                Data = tData;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Copies the whole native stream into a managed one sized from Stat's cbSize and rewinds
        /// it, so parsing works on managed memory.
        /// </summary>
        private PersistStream ConvertIStreamToPersistStream(System.Runtime.InteropServices.ComTypes.IStream Stream)
        {
            System.Runtime.InteropServices.ComTypes.STATSTG statstg;
            Stream.Stat(out statstg, 0);
            PersistStream memStream = new PersistStream();
            memStream.Capacity = (int)statstg.cbSize;
            Stream.CopyTo(memStream, statstg.cbSize, IntPtr.Zero, IntPtr.Zero);
            memStream.Position = 0;
            return memStream;
        }

        private long GetAvailableByteCount(Stream Stream)
        {
            return Stream.Length - Stream.Position;
        }

        /// <summary>
        /// Decodes a payload by id. EngineeringKey and KeyType become an Int32 from the first four
        /// bytes, and UserId becomes ASCII text. KeyID, FileID and Request become UTF-16 text.
        /// Every other id is read as an Int32 through a BinaryReader, or becomes null if there are
        /// fewer than four bytes or reading fails.
        /// </summary>
        private object ConvertData(KeyInfo Identifier, byte[] Bytes)
        {
            if (Bytes == null)
            {
                return null;
            }
            switch (Identifier)
            {
                case KeyInfo.EngineeringKey:
                case KeyInfo.KeyType:
                    {
                        return BitConverter.ToInt32(Bytes, 0);
                    }
                case KeyInfo.UserId:
                    {
                        return Encoding.ASCII.GetString(Bytes);
                    }
                case KeyInfo.KeyID:
                case KeyInfo.FileID:
                    {
                        return Encoding.Unicode.GetString(Bytes);
                    }
                case KeyInfo.Request:
                    {
                        return Encoding.Unicode.GetString(Bytes);
                    }
                default:
                    {
                        MemoryStream stream = null;
                        BinaryReader reader = null;
                        try
                        {
                            stream = new MemoryStream(Bytes, false);
                            reader = new BinaryReader(stream);
                            if ((stream.Length - stream.Position) < 4)
                            {
                                return null;
                            }
                            return reader.ReadInt32();
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                        finally
                        {
                            if (reader != null)
                            {
                                reader.Close();
                            }
                            if (stream != null)
                            {
                                stream.Close();
                            }
                        }
                    }
            }
        }
 
        /// <summary>
        /// Untyped lookup used by the indexer and the checks above; returns null for absent ids,
        /// which those callers treat as not set.
        /// </summary>
        protected object GetData(KeyInfo Identifier)
        {
            if (m_Data.ContainsKey(Identifier) == false)
            {
                return null;
            }
            return m_Data[Identifier];
        }

        /// <summary>
        /// Returns null for a zero pointer, a marshalling exception or a delegate of another type,
        /// so every caller can treat null as an absent export.
        /// </summary>
        private Delegate CreateDelegate(nint MethodPointer, Type DelegateType)
        {
            if (MethodPointer == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                Delegate function = Marshal.GetDelegateForFunctionPointer(MethodPointer, DelegateType);
                if (function == null || function.GetType() != DelegateType)
                {
                    return null;
                }
                return function;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion



        #region Key Dll Delegates
        /// <summary>
        /// Native signatures: Prog and KeyFunc pass as 32-bit ints, strings as BSTRs and byte
        /// arrays as SAFEARRAYs of VT_UI1.
        /// </summary>
        protected delegate nint KeyFuncInitDelegate([MarshalAs(UnmanagedType.I4)]Prog ProgramID);
        protected delegate void KeyFuncExitDelegate(nint Key);
        protected delegate nint KeyFuncDataDelegate(nint Key, [MarshalAs(UnmanagedType.BStr)]string Password);
        protected delegate void KeyFuncNetworkDelegate(int Enabled, [MarshalAs(UnmanagedType.BStr)]string LicenseServer);
        private delegate nint TorterioSplashInitDelegate(nint Handle, [MarshalAs(UnmanagedType.BStr)] string BitmapName, [MarshalAs(UnmanagedType.BStr)] string ComponentID);
        private delegate nint KeyFuncDelegate([MarshalAs(UnmanagedType.I4)]KeyFunc Code);
       
        protected KeyFuncInitDelegate KeyFuncInit;
        protected KeyFuncExitDelegate KeyFuncExit;
        protected KeyFuncDataDelegate KeyFuncData;
        protected KeyFuncNetworkDelegate KeyFuncNetwork;

        protected KeyFuncUpdateKeyDelegate KeyFuncUpdateKey;
        protected delegate int KeyFuncUpdateKeyDelegate(nint Key, [MarshalAs(UnmanagedType.BStr)]string File);

        protected KeyFuncShutDownDelegate KeyFuncShutDown;
        protected delegate void KeyFuncShutDownDelegate();

        protected KeyFuncReadDataDelegate KeyFuncReadData;
        protected delegate int KeyFuncReadDataDelegate(nint Key, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] out byte[] result);

        protected KeyFuncWriteDataDelegate KeyFuncWriteData;
        protected delegate int KeyFuncWriteDataDelegate(nint Key, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]byte[] result);
        #endregion

        #region IDisposable Members
        /// <summary>
        /// The finalizer also releases the native key handle if Dispose was never called.
        /// </summary>
        ~SecurityKeyHelper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calls KeyFuncExit at most once per helper; m_bAlreadyDisposed is set only after the
        /// call.
        /// </summary>
        protected virtual void Dispose(bool IsDisposing)
        {
            if (m_bAlreadyDisposed) { return; }
            if (KeyFuncExit != null)
            {
                KeyFuncExit(m_iKey);
            }
            m_bAlreadyDisposed = true;
        }

        /// <summary>
        /// Clears the shared stop flag and waits for the reader to finish its current pass before
        /// the native shutdown, so the reader cannot call Init after it. Unlike Dispose, this does
        /// not release the key handle.
        /// </summary>
        internal void Shutdown()
        {
            if (m_Reader != null)
            {
                m_bRead = false;
                m_Reader.Join();
            }
            if (KeyFuncShutDown != null)
            {
                KeyFuncShutDown();
            }
        }

        bool m_bAlreadyDisposed = false;
        #endregion

        #region Options
		///<summary>Verifies whether the given option is allowed</summary>
        ///<param name="nOption">Option to check</param>
        internal bool OptionAllowed(int nOption)
        {
			// Every bit of nOption must be set in ProgramData: e.g. nOption 6 with options 4 gives
			// 6 & 4 = 4, not 6, so false. Zero is always allowed, even with no ProgramData.
			if(nOption == 0) { return true; }
            object oData = this[KeyInfo.ProgramData];
            if ((oData is int) == false)
            {
                return false;
            }
            int nOptions = (int) oData;
			return ((nOption & nOptions) == nOption);
        }

        ///<summary>Verifies whether the given option is allowed</summary>
        ///<param name="nOption">Option to check</param>
        internal bool OptionAllowed(PerceptionOptions Option)
        {
            return OptionAllowed((int)Option);
        }

        #endregion
        #region User Data

        /// <summary>
        /// Returns the native result code, or -1 with an empty array when the key module has no
        /// ReadData export.
        /// </summary>
        internal int ReadUserData(out byte[] byData)
        {
            if (this.KeyFuncReadData != null)
            {
                return this.KeyFuncReadData(m_iKey, out byData);
            }
            else
            {
                byData = new byte[0];
                return -1;
            }
        }

        /// <summary>
        /// Returns -1 without touching the key when the WriteData export is absent.
        /// </summary>
        internal int WriteUserData(byte[] byData)
        {
            if (this.KeyFuncWriteData != null)
            {
                return this.KeyFuncWriteData(m_iKey, byData);
            }
            else
            {
                return -1;
            }

        }

        #endregion
    }
}
