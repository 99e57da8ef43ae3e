using Perception.Common;
using Perception.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Perception
{
    /// <summary>
    /// Helper class for using the SELDAVIK Security Key (aka Hardkey)
    /// </summary>
    internal class SecurityKeyHelper : IDisposable
    {
        /// <summary>
        /// Delegate for an event about a key error (expired or invalid status) that has been found while polling
        /// </summary>
        /// <param name="Sender">The sender of the event</param>
        /// <param name="Error">The found error</param>
        /// <param name="buildFile">build number as in license file</param>
        /// <param name="buildKey">build number as retrieved from license</param>
        public delegate void KeyErrorEventHandler(object Sender, KeyError Error, int buildFile, int buildKey);

        /// <summary>
        /// The KeyFuncData function provides various information about the license, if the parameter wCode is set to KeyFunc.Data
        /// </summary>
        /// <param name="Key">Key Connection established by KeyFuncInit</param>
        /// <param name="Password">Key User password, BSTR</param>
        /// <returns>If Successful a pointer to a global memory block with the license contents is returned. Otherwise a NULL-Pointer is returned</returns>
        protected delegate IntPtr KeyFuncDataDelegate(IntPtr Key, [MarshalAs(UnmanagedType.BStr)]string Password);

        delegate IntPtr KeyFuncDelegate([MarshalAs(UnmanagedType.I4)]KeyFunc Code);

        /// <summary>
        /// KeyFuncExit delegate for use with IntPtr Marshaling
        /// </summary>
        /// <param name="Key"></param>
        protected delegate void KeyFuncExitDelegate(IntPtr Key);

        /// <summary>
        /// Establishes a connection with SELDAVIK Security Key (aka Hardkey) and retrieves content. So before you can call this function you have to divide Key into Function Code With KeyFunc. If code is KeyFunc.Init follows the Program identifier code otherwise Handle
        /// </summary>
        /// <param name="ProgramID"></param>
        /// <returns></returns>
        protected delegate IntPtr KeyFuncInitDelegate([MarshalAs(UnmanagedType.I4)] Prog ProgramID);

        /// <summary>
        /// The KeyFuncNetwork function establishes a Network connection for the License polling.
        /// </summary>
        /// <param name="Enabled">Determines if Network connection is Enabled or Disabled. 0 = disabled 1 = enabled</param>
        /// <param name="LicenseServer">IP-Address off the Computer, where the Hardkey is connected to repeat polling. Can be changed with torterioSetup</param>
        protected delegate void KeyFuncNetworkDelegate(int Enabled, [MarshalAs(UnmanagedType.BStr)]string LicenseServer);

        /// <summary>
        /// KeyFuncUpdateKey for use with IntPtr Marshaling
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="File"></param>
        /// <returns></returns>
        protected delegate int KeyFuncUpdateKeyDelegate(IntPtr Key, [MarshalAs(UnmanagedType.BStr)]string File);

        /// <summary>
        /// KeyFuncShutDown for use with IntPtr Marshaling
        /// </summary>
        protected delegate void KeyFuncShutDownDelegate();

        /// <summary>
        /// KeyFuncReadData for use with IntPtr Marshaling
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="result"></param>
        protected delegate int KeyFuncReadDataDelegate(IntPtr Key, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] out byte[] result);

        /// <summary>
        /// KeyFuncWriteData for use with IntPtr Marshaling
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="result"></param>
        protected delegate int KeyFuncWriteDataDelegate(IntPtr Key, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] result);

        /// <summary>
        /// The torterioSplashInit function draws a Form into a DialogBox or a ActiveX Control
        /// </summary>
        /// <param name="Handle">Handle of the Window in which the CLSID_hmbSplash Baseclass has to be drawn</param>
        /// <param name="BitmapName">Filename of the bitmap drawn in the Splash-Class. This string is stored in the registry while the installation for the last Splash.ocx drawn in a Dialog.</param>
        /// <param name="ComponentID">Ensures that torterioSplashInit is executed only once, this has to be the CLSID of the calling Component.</param>
        /// <returns></returns>
        delegate IntPtr TorterioSplashInitDelegate(IntPtr Handle, [MarshalAs(UnmanagedType.BStr)]string BitmapName, [MarshalAs(UnmanagedType.BStr)]string ComponentID);

        #region private members
        private const int MIN_READ_WAIT = 1;
        private const int MAX_READ_WAIT = 6;
        private static Dictionary<Prog, SecurityKeyHelper> s_Instances = new Dictionary<Prog, SecurityKeyHelper>();
        protected static string m_strLicenseServer = null;
        private static bool? m_bUseNetwork = null;
        private static object s_SingletonLock = new object();
        private static Thread m_Reader = null;
        private static bool m_bRead = true;
        private const string MSICOMPONENT = "{5C836B91-80CE-11D5-8EFC-005004ED952C}";
        private bool m_bAlreadyDisposed = false;
        private Dictionary<KeyInfo, object> m_Data;
        private object m_Lock = new object();
        protected IntPtr m_iKey = IntPtr.Zero;
        protected KeyFuncInitDelegate KeyFuncInit;
        protected KeyFuncExitDelegate KeyFuncExit;
        protected KeyFuncDataDelegate KeyFuncData;
        protected KeyFuncNetworkDelegate KeyFuncNetwork;
        protected KeyFuncUpdateKeyDelegate KeyFuncUpdateKey;
        protected KeyFuncShutDownDelegate KeyFuncShutDown;
        protected KeyFuncReadDataDelegate KeyFuncReadData;
        protected KeyFuncWriteDataDelegate KeyFuncWriteData;
        #endregion

        #region events
        /// <summary>
        /// Fires a 'Key' event
        /// </summary>
        /// <param name="Error">The occured key error</param>
        private void FireKeyEvent(KeyError Error, int buildFile, int buildKey)
        {
            KeyErrorEventHandler handler = this.KeyErrorOccured;
            if (handler != null)
            {
                handler(this, Error, buildFile, buildKey);
            }
        }

        /// <summary>
        /// Event for an occured 'Key' problem
        /// </summary>
        public event KeyErrorEventHandler KeyErrorOccured;
        #endregion

        #region properties        

        /// <summary>
        /// A license helper instance for the 'Calibration' program
        /// </summary>
        public static SecurityKeyHelper CalibrationInstance
        {
            get
            {
                return GetInstance(Prog.Calibration);
            }
        }

        /// <summary>
        /// A license helper instance for the 'Exports' program
        /// </summary>
        public static SecurityKeyHelper ExportInstance
        {
            get
            {
                return GetInstance(Prog.PerceptionExports);
            }
        }

        public static SecurityKeyHelper EngineeringToolingInstance
        {
            get
            {
                return GetInstance(Prog.EngineeringTooling);
            }
        }
        /// <summary>
        /// A license helper instance for the 'Perception' program
        /// </summary>
        public static SecurityKeyHelper Instance
        {
            get
            {
                return GetInstance(Prog.Perception);
            }
        }
        #endregion

        #region methods
        internal static SecurityKeyHelper GetInstance(Prog prog)
        {
            lock(s_SingletonLock)
            {
                if(s_Instances.ContainsKey(prog) == false)
                {
                    SecurityKeyHelper InstanceToAdd = CreateInstance();
                    if(InstanceToAdd != null)
                    {
                        InstanceToAdd.m_iKey = InstanceToAdd.KeyFuncInit(prog);
                        InstanceToAdd.Init();
                        s_Instances.Add(prog, InstanceToAdd);
                    }
                }

                if(s_Instances.ContainsKey(prog))
                {
                    return s_Instances[prog];
                }

                return null;
            }
        }
        private static SecurityKeyHelper CreateInstance()
        {
            SecurityKeyHelper helper = new SecurityKeyHelper();
            return InitUI(helper);
        }

        protected static SecurityKeyHelper InitUI(SecurityKeyHelper keyHelper)
        {
            try
            {
                IntPtr torterioUIModule = TorterioUI.TorterioUIPtr;
                if(torterioUIModule == IntPtr.Zero)
                {
                    return null;
                }

                IntPtr methodHandle = Kernel32.GetProcAddress(torterioUIModule, "torterioSplashInit");
                TorterioSplashInitDelegate torterioSplashInit = keyHelper.CreateDelegate(methodHandle, typeof(TorterioSplashInitDelegate)) as TorterioSplashInitDelegate;
                if(torterioSplashInit == null)
                {
                    return null;
                }

                IntPtr handle = torterioSplashInit(IntPtr.Zero, "SPLASH", MSICOMPONENT);

                KeyFuncDelegate keyFunc = keyHelper.CreateDelegate(handle, typeof(KeyFuncDelegate)) as KeyFuncDelegate;
                if(keyFunc == null)
                {
                    return null;
                }

                methodHandle = keyFunc(KeyFunc.Init);
                keyHelper.KeyFuncInit = keyHelper.CreateDelegate(methodHandle, typeof(KeyFuncInitDelegate)) as KeyFuncInitDelegate;
                if(keyHelper.KeyFuncInit == null)
                {
                    return null;
                }

                methodHandle = keyFunc(KeyFunc.Exit);
                keyHelper.KeyFuncExit = keyHelper.CreateDelegate(methodHandle, typeof(KeyFuncExitDelegate)) as KeyFuncExitDelegate;
                if(keyHelper.KeyFuncExit == null)
                {
                    return null;
                }

                methodHandle = keyFunc(KeyFunc.Data);
                keyHelper.KeyFuncData = keyHelper.CreateDelegate(methodHandle, typeof(KeyFuncDataDelegate)) as KeyFuncDataDelegate;
                if(keyHelper.KeyFuncData == null)
                {
                    return null;
                }

                methodHandle = keyFunc(KeyFunc.Network);
                keyHelper.KeyFuncNetwork = keyHelper.CreateDelegate(methodHandle, typeof(KeyFuncNetworkDelegate)) as KeyFuncNetworkDelegate;
                if(keyHelper.KeyFuncNetwork == null)
                {
                    return null;
                }

                if(m_bUseNetwork.HasValue == true)
                {
                    int value = (m_bUseNetwork.Value == true ? 1 : 0);
                    keyHelper.KeyFuncNetwork(value, m_strLicenseServer);
                }

                methodHandle = keyFunc(KeyFunc.UpdateKey);
                keyHelper.KeyFuncUpdateKey = keyHelper.CreateDelegate(methodHandle, typeof(KeyFuncUpdateKeyDelegate)) as KeyFuncUpdateKeyDelegate;
                if(keyHelper.KeyFuncUpdateKey == null)
                {
                    return null;
                }

                methodHandle = keyFunc(KeyFunc.ShutDown);
                if(methodHandle != IntPtr.Zero)
                {
                    keyHelper.KeyFuncShutDown = keyHelper.CreateDelegate(methodHandle, typeof(KeyFuncShutDownDelegate)) as KeyFuncShutDownDelegate;
                }

                methodHandle = keyFunc(KeyFunc.WriteData);
                if(methodHandle != IntPtr.Zero)
                {
                    keyHelper.KeyFuncWriteData = keyHelper.CreateDelegate(methodHandle, typeof(KeyFuncWriteDataDelegate)) as KeyFuncWriteDataDelegate;
                }

                methodHandle = keyFunc(KeyFunc.ReadData);
                if(methodHandle != IntPtr.Zero)
                {
                    keyHelper.KeyFuncReadData = keyHelper.CreateDelegate(methodHandle, typeof(KeyFuncReadDataDelegate)) as KeyFuncReadDataDelegate;
                }

                return keyHelper;
            }
            catch(Exception ex)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
                return null;
            }
        }

        /// <summary>
        /// Initializes the key object
        /// </summary>
        protected void Init()
        {
            lock(m_Lock)
            {
                KeyInfo[] values = Enum.GetValues(typeof(KeyInfo)) as KeyInfo[];
                m_Data = new Dictionary<KeyInfo, object>(values.Length);

                IntPtr bufferHandle = this.KeyFuncData(m_iKey, "");
                if(bufferHandle == IntPtr.Zero)
                {
                    return;
                }

                IStream comStream = null;
                PersistStream persistStream = null;
                BinaryReader reader = null;
                try
                {
                    Ole32.CreateStreamOnHGlobal(bufferHandle, true, ref comStream);
                    persistStream = ConvertIStreamToPersistStream(comStream);
                    reader = new BinaryReader(persistStream);
                    long availableBytes = 0;

                    /*							
						// size (ignored) 4 bytes
						// identifier 4        
 						// content size (ignored) 4 bytes
                        // data (size given by the previous line
                     */
                    while((availableBytes = GetAvailableByteCount(persistStream)) > 4)
                    {
                        int skip = reader.ReadInt32();
                        if(availableBytes <= skip)
                        {
                            break;
                        }

                        persistStream.Seek(skip, SeekOrigin.Current);

                        availableBytes = GetAvailableByteCount(persistStream);
                        if(availableBytes <= 8)
                        {
                            break;
                        }

                        int identifier = reader.ReadInt32();
                        int bufferSize = reader.ReadInt32();

                        availableBytes = GetAvailableByteCount(persistStream);
                        if(availableBytes < bufferSize)
                        {
                            break;
                        }

                        if(Enum.IsDefined(typeof(KeyInfo), identifier) == false)
                        {
                            persistStream.Seek(bufferSize, SeekOrigin.Current);
                            continue;
                        }

                        KeyInfo info = (KeyInfo)identifier;
                        byte[] bytes = reader.ReadBytes(bufferSize);
                        m_Data[info] = ConvertData(info, bytes);
                        continue;
                    }
                }
                catch(Exception e)
                {
                    percLib32.PERC_ASSERT_FAILURE_EXCEPTION(e);
                }
                finally
                {
                    if(reader != null)
                    {
                        reader.Close();
                    }
                    if(persistStream != null)
                    {
                        persistStream.Close();
                    }
                }
            }
        }

        public void StartRandomReader()
        {
            Thread t = new Thread(new ThreadStart(() =>
            {
                int counterTry = 0;
                bool error = false;
                while(true)
                {
                    try
                    {
                        int TimeToWait = new Random((int)DateTime.Now.TimeOfDay.TotalSeconds).Next(MIN_READ_WAIT, MAX_READ_WAIT) * 60 * 1000;
                        if(error)
                        {
                            TimeToWait = TimeToWait / MAX_READ_WAIT;
                            error = false;
                        }

                        Stopwatch watch = Stopwatch.StartNew();
                        while(m_bRead && watch.ElapsedMilliseconds < TimeToWait)
                        {
                            Thread.Sleep(1000);
                        }

                        if(m_bRead == false)
                        {
                            break;
                        }
						
                        lock(m_Lock)
                        {
                            Init();	
                            if(NetworkLicenseFailure() && counterTry < 3)
                            {
                                error = true;
                                counterTry++;										
                            }
                        }                        

                        if(error == false)
                        {
							counterTry = 0;
                            KeyError Error = KeyError.NoError;
                            int buildFile, buildKey;
                            CheckValidity(true, out Error, out buildFile, out buildKey);
                        }
                    }
                    catch(Exception e)
                    {
                        percLib32.PERC_ASSERT_FAILURE_MSG
                        (string.Format("SecurityKeyHelper::RandomReader failed with exception: {0}{1}{2}", e, Environment.NewLine,
                            e.StackTrace));
                        error = true;
                    }
                }
            }));

            m_Reader = t;
            t.Name = "Thread_SecurityKeyHelper.RandomRead";
            t.IsBackground = true;
            t.Start();
        }

        private bool NetworkLicenseFailure()
        {
            if(m_bUseNetwork.HasValue && m_bUseNetwork == true)
            {
                KeyStatus status;
                KeyExpiration expirationType;
                int buildFile, buildKey;
                this.CheckStatus(out status, out expirationType, out buildFile, out buildKey);
                if(status == KeyStatus.NoLicense)
                {
                    return true;
                }
            }

            return false;
        }

        internal virtual void CheckStatus(out KeyStatus Status, out KeyExpiration Expired, out int buildFile, out int buildKey)
        {
            Status = KeyStatus.Successful;
            Expired = KeyExpiration.None;
            buildFile = 0;
            buildKey = 0;
            object value = GetData(KeyInfo.Status);
            if(value == null || (value is int) == false)
            {
                return;
            }

            int iStatus = (int)value;
            if(Enum.IsDefined(typeof(KeyStatus), iStatus))
            {
                Status = (KeyStatus)iStatus;
            }
            else
            {
                Trace.WriteLine(string.Format("Unknown license status {0}", iStatus));
                Status = KeyStatus.NoLicense;
            }
        }

        internal bool IsDemo()
        {
            object value = this[KeyInfo.ProgramData];
            if((value is int) == false)
            {
                return false;
            }

            return ((int)value & (int)PerceptionOptions.Demo) == (int)PerceptionOptions.Demo;
        }

        internal bool IsBeta()
        {
            object value = this[KeyInfo.ProgramData];
            if((value is int) == false)
            {
                return false;
            }

            return ((int)value & (int)PerceptionOptions.Beta) == (int)PerceptionOptions.Beta;
        }

        internal bool IsEngineering()
        {
            object value = this[KeyInfo.EngineeringKey];
            return (value is int) && (int)value != 0;
        }

        /// <summary>
        /// Checks the validity of the key object
        /// </summary>
        /// <param name="FireEvent">Determines whether 'Key' Events will be fired or not</param>
        /// <param name="Error">Return the occured problem</param>
        /// <param name="buildFile"></param>
        /// <param name="buildKey"></param>
        /// <returns>True if check has succeeded, False otherwise</returns>
        public bool CheckValidity(bool FireEvent, out KeyError Error, out int buildFile, out int buildKey)
        {
            Error = KeyError.NoError;
            KeyStatus status = KeyStatus.Successful;
            KeyExpiration expired = KeyExpiration.None;
            CheckStatus(out status, out expired, out buildFile, out buildKey);
            if(expired != KeyExpiration.None)
            {
                Error = KeyError.Expired;
                if(FireEvent)
                {
                    FireKeyEvent(Error, buildFile, buildKey);
                }
                return false;
            }

            if(status != KeyStatus.Successful)
            {
                Error = KeyError.Status;
                if(FireEvent)
                {
                    FireKeyEvent(Error, buildFile, buildKey);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets value for the specified key information identifier
        /// </summary>
        /// <param name="Identifier">The key information identifier</param>
        /// <returns>The found value, null otherwise</returns>
        public object this[KeyInfo Identifier]
        {
            get
            {
                return GetData(Identifier);
            }
        }

        /// <summary>
        /// The licence ID
        /// </summary>
        internal string LicenseID
        {
            get
            {
                object data = this[KeyInfo.KeyID];
                if(data == null)
                {
                    data = this[KeyInfo.Id];
                }

                if(data == null)
                {
                    return null;
                }
                return data.ToString();
            }
        }

        internal static bool AskStartInFreeModeWhenNoLicense { get; set; }

        internal static void Network(bool Enabled, string LicenseServer)
        {
            m_strLicenseServer = LicenseServer;
            m_bUseNetwork = Enabled;
        }

        /// <summary>
        /// Translates the day count used in the SecurityKeyHelper into a DateTime
        /// </summary>
        /// <param name="DateValue">The date value used in the SecurityKeyHelper</param>
        /// <returns>A DateTime instance for the specified value</returns>
        public DateTime CalculateDate(int DateValue)
        {
            int year = DateValue / 1000;
            int days = DateValue - (year * 1000);

            year += 2000; // date: yyddd -> 73 -> yy = 07; ddd = 3;
            DateTime date = new DateTime(year, 1, 1);
            date = date.AddDays(days - 1);
            return date;
        }


        /// <summary>
        /// Calculates a date value that is used by the SecurityKeyHelper out of a DateTime
        /// </summary>
        /// <param name="Date">The DateTime to calculate the value out of</param>
        /// <returns>The calculated date value</returns>
        public int CalculateDateValue(DateTime Date)
        {
            return ((Date.Year - 2000) * 1000) + Date.DayOfYear;
        }

        /// <summary>
        /// Checks if the key is registered or not
        /// </summary>
        /// <returns>True if the value is registered, false otherwise</returns>
        internal bool IsRegistered()
        {
            int value = 1;
            object registered = this.GetData(KeyInfo.Registered);
            if(registered != null)
            {
                value = (int)registered;
            }

            return value != 0;
        }

        /// <summary>
        /// Determines if the trial period has expired or if removal date is reached
        /// </summary>
        /// <param name="DaysLeft">Returns the days that are left</param>
        /// <returns>True if either trial period has expired or removal date is reached, false otherwise</returns>
        internal bool IsExpired(out int DaysLeft)
        {
            DaysLeft = 0;
            object objectDate = this.GetData(KeyInfo.Expiration);
            if(objectDate != null)
            {
                int DateValue = (int)objectDate;
                DateTime date = CalculateDate(DateValue);
                TimeSpan span = date.Subtract(DateTime.Now);
                DaysLeft = span.Days + 1;
            }
            return DaysLeft <= 0;
        }

        /// <summary>
        /// Gets the value for a different data as a string
        /// </summary>
        /// <param name="Identifier">The key information identifier</param>
        /// <returns>The value or null if not found reading failed</returns>
        public string GetDataAsString(KeyInfo Identifier)
        {
            string data;
            if(this.GetData(Identifier, out data) == false || string.IsNullOrEmpty(data))
            {
                return null;
            }

            int zeroTermination = data.IndexOf('\0');
            if(zeroTermination <= 0)
            {
                return data;
            }

            return data.Substring(0, zeroTermination);
        }

        /// <summary>
        /// Gets the different key data
        /// </summary>
        /// <typeparam name="T">The data type</typeparam>
        /// <param name="Identifier">The key information identifier</param>
        /// <param name="Data">The data to init</param>
        /// <returns>Returns true if the data is init, false otherwise</returns>
        public bool GetData<T>(KeyInfo Identifier, out T Data)
        {
            Data = default(T);
            if(m_Data.ContainsKey(Identifier) == false)
            {
                return false;
            }

            object value = m_Data[Identifier];
            if(value is T)
            {
                Data = (T)value;
                return true;
            }
            return false;
        }

        private PersistStream ConvertIStreamToPersistStream(IStream Stream)
        {
            System.Runtime.InteropServices.ComTypes.STATSTG statsg;

            Stream.Stat(out statsg, 0);

            PersistStream persistStream = new PersistStream();

            int cbSize = (int)statsg.cbSize;
            persistStream.Capacity = cbSize;

            Stream.CopyTo(persistStream, statsg.cbSize, IntPtr.Zero, IntPtr.Zero);
            persistStream.Position = 0;

            return persistStream;
        }

        private long GetAvailableByteCount(Stream Stream)
        {
            return Stream.Length - Stream.Position;
        }

        /// <summary>
        /// Converts raw bytes to the corresponding key object
        /// </summary>
        /// <param name="Identifier">The key information identifier</param>
        /// <param name="Bytes">The raw bytes to convert</param>
        /// <returns>The converted data, null otherwise</returns>
        private object ConvertData(KeyInfo Identifier, byte[] Bytes)
        {
            if(Bytes == null)
            {
                return null;
            }

            switch(Identifier)
            {
                case KeyInfo.EngineeringKey:
                case KeyInfo.KeyType:
                    return BitConverter.ToInt32(Bytes, 0);
                case KeyInfo.UserId:
                    return Encoding.ASCII.GetString(Bytes);
                case KeyInfo.KeyID:
                case KeyInfo.FileID:
                    {
                        return Encoding.Unicode.GetString(Bytes);
                    }
                case KeyInfo.Request:
                    {
                        return Encoding.Unicode.GetString(Bytes);
                    }
            }

            MemoryStream stream = null;
            BinaryReader reader = null;
            try
            {
                stream = new MemoryStream(Bytes, false);
                reader = new BinaryReader(stream);
                if((stream.Length - stream.Position) >= 4)
                {
                    return reader.ReadInt32();
                }
            }
            catch(Exception)
            {
            }
            finally
            {
                if(reader != null)
                {
                    reader.Close();
                }

                if(stream != null)
                {
                    stream.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the different key data
        /// </summary>
        /// <param name="Identifier">The key information identifier</param>
        /// <returns>The data as a generic type, null if reading failed</returns>
        protected object GetData(KeyInfo Identifier)
        {
            if(m_Data.ContainsKey(Identifier) == false)
            {
                return null;
            }

            return m_Data[Identifier];
        }

        /// <summary>
        /// Creates a delegate for the method pointer
        /// </summary>
        /// <param name="MethodPointer">The method pointer</param>
        /// <param name="DelegateType">Type of the delegate to create</param>
        /// <returns>The created delegate instance</returns>
        private Delegate CreateDelegate(IntPtr MethodPointer, Type DelegateType)
        {
            if(MethodPointer == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                Delegate actual = Marshal.GetDelegateForFunctionPointer(MethodPointer, DelegateType);
                if(actual == null || actual.GetType() != DelegateType)
                {
                    return null;
                }

                return actual;
            }
            catch(Exception)
            {
                return null;
            }
        }
        #endregion

        #region construction / destruction
        /// <summary>
        /// The class constructor
        /// </summary>
        protected SecurityKeyHelper()
        {
        }

        /// <summary>
        /// The class destructor
        /// </summary>
        ~SecurityKeyHelper()
        {
            Dispose(false);
        }

        /// <summary>
        /// The dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the object
        /// </summary>
        /// <param name="IsDisposing">True if were are disposing, false if not</param>
        protected virtual void Dispose(bool IsDisposing)
        {
            if(m_bAlreadyDisposed)
            {
                return;
            }

            //release all referenced disposable objects here
            if(KeyFuncExit != null)
            {
                KeyFuncExit(m_iKey);
            }

            m_bAlreadyDisposed = true;
        }

        internal void Shutdown()
        {
            if(m_Reader != null)
            {
                m_bRead = false;
                m_Reader.Join();
            }

            if(KeyFuncShutDown != null)
            {
                KeyFuncShutDown();
            }
        }

        #endregion
        internal bool OptionAllowed(int nOption)
        {
            if(nOption == 0)
            {
                return true;
            }

            object value = this[KeyInfo.ProgramData];
            if((value is int) == false)
            {
                return false;
            }

            int nValue = (int)value;
            return (nOption & nValue) == nOption;
        }

        internal bool OptionAllowed(PerceptionOptions Option)
        {
            return OptionAllowed((int)Option);
        }

        //externe tool lizensierung
        internal int ReadUserData(out byte[] byData)
        {
            if(KeyFuncReadData != null)
            {
                return KeyFuncReadData(m_iKey, out byData);
            }
            else
            {
                byData = new byte[0];
                return -1;
            }
        }

        internal int WriteUserData(byte[] byData)
        {
            if(KeyFuncWriteData != null)
            {
                return KeyFuncWriteData(m_iKey, byData);
            }

            return -1;
        }
    }
}
