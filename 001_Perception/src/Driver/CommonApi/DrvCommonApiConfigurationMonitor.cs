/*
 * Discovers network mainframes through the Common API environment and answers the host's
 * configuration queries about them. PollForMainframes scans on a background task and stores the
 * result in a lock-guarded list. It then raises one new-mainframe event per distinct device name.
 * Most query methods parse a UUID from the caller's XML and look it up in a copy of that list.
 * Device objects come from a replaceable factory, which filters module types and builds
 * controllable mainframes. Recording-state changes start and stop data acquisition on the shared
 * singleton environment, which is destroyed when the application exits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Linq;
using Perception.Driver.Base;
using Perception.Driver.CommonApi.Helpers;
using Perception.Win32;
using PerceptionDriver;
using APIWrapper = Perception.CommonApi.APIWrapper;

namespace Perception.Driver.CommonApi
{
    /// <summary>
    /// Exposed to COM with no generated class interface; clients receive events through the
    /// _IDrvConfigurationMonitorEvents source interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [ComSourceInterfaces(typeof(PerceptionDriver._IDrvConfigurationMonitorEvents))]
    [ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class DrvCommonApiConfigurationMonitor : ConfigurationMonitorBase
    {
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Guards m_lstScannedMainframes. It is held only while the list is copied or replaced,
        /// never during the scan itself, so queries are not blocked by a slow scan.
        /// </summary>
        private object m_Lock = new object();
        /// <summary>
        /// Holds the result of the latest poll, including devices that share a name; every UUID
        /// lookup reads a copy of it.
        /// </summary>
        private List<DrvScannedMF> m_lstScannedMainframes = new List<DrvScannedMF>();
        /// <summary>
        /// Passed to the base constructor as the driver identifier by both constructors.
        /// </summary>
        internal static string s_sUTDriverID = "{FB2D4414-D773-4231-B831-9099CBF1B998}";
        /// <summary>
        /// The default factory; the CommonApiMFFactory setter can replace it, and later scans and
        /// GetMainframe calls then use the new one.
        /// </summary>
        private IDrvCommonApiMFFactory m_DrvCommonApiMFFactory = new DrvCommonApiMFFactory();

        /// <summary>
        /// Subscribes to application exit so the shared Common API environment is destroyed at
        /// shutdown; if subscribing fails, the error is reported and construction still completes.
        /// </summary>
        public DrvCommonApiConfigurationMonitor() 
            : base(s_sUTDriverID, new DriverThreadFactory("CommonApi"))
        {
            try
            {
                Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
            }
            catch(Exception exc)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(exc);
            }
        }

        /// <summary>
        /// Takes an injected thread factory and, unlike the public constructor, does not hook
        /// application exit, so this object never destroys the environment singleton.
        /// </summary>
        internal DrvCommonApiConfigurationMonitor(IDriverThreadFactory factory) 
            : base(s_sUTDriverID, factory)
        {}

        /// <summary>
        /// The getter is private, so outside code can only assign a factory, for example a
        /// substitute one, and not read it back.
        /// </summary>
        public IDrvCommonApiMFFactory CommonApiMFFactory
        {
            private get { return m_DrvCommonApiMFFactory; }
            set { m_DrvCommonApiMFFactory = value; }
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            try
            {
                // Disposes the singleton's system; any error is reported instead of escaping the
                // exit handler.
                WCommonApiFactory.DestroyInstance();
            }
            catch (Exception exc)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(exc);
            }
        }

        /// <summary>
        /// ipAddress stays empty when the XML yields no address or the UUID is not in the latest
        /// scan.
        /// </summary>
        public override void GetMainframeInformation(string argumentsXML, out string ipAddress)
        {
            ipAddress = string.Empty;
            DrvScannedMF scannedMf = GetScannedMF(argumentsXML);
            if (scannedMf != null)
            {
                ipAddress = scannedMf.IPAddress;
            }
        }

        /// <summary>
        /// Every device is treated as compatible; the argument is not examined.
        /// </summary>
        public override bool CompatibleVersions(string NameOrAddress)
        {
            return true;
        }

        public override void EnabledOfflineMode()
        {
        }

        /// <summary>
        /// Returns at once; the scan, the list update and the events all happen on a thread-pool
        /// task.
        /// </summary>
        public override void PollForMainframes()
        {
            Task.Factory.StartNew(() =>
            {
                // A snapshot taken under the lock lets the scan compare against the previous poll
                // without holding the lock.
                List<DrvScannedMF> currentList = new List<DrvScannedMF>();
                lock (m_Lock)
                    currentList.AddRange(m_lstScannedMainframes);

                //In seperate method so mfList and lstScannedMainframs can be garbage colected
                List<DrvScannedMF> lstScannedMainframes = ScanForMainframes(currentList);

                // The whole list is replaced in one locked step, so readers see either the old or
                // the new scan and never a mix.
                lock (m_Lock)
                {
                    m_lstScannedMainframes.Clear();
                    m_lstScannedMainframes.AddRange(lstScannedMainframes);
                }
                
                // Events go out after the lock is released and only for the first device of each
                // name. Example: devices u1 and u2 both named "GW" are both stored, but only u1's
                // connection XML is fired, under "GW".
                List<DrvScannedMF> lstNoDupeMainFrames = RemoveDuplicateMainframesWithSameName(lstScannedMainframes);
                foreach (DrvScannedMF mf in lstNoDupeMainFrames)
                {
                    FireNewMainframe(mf.GetConnectionXML(DriverID), mf.Name);
                }
            });
        }
        /// <summary>
        /// Keeps the first device seen for each name, in scan order. Names are compared with
        /// case-sensitive ordinal ==, so "gw" and "GW" both survive. Each check searches the output
        /// built so far.
        /// </summary>
        private List<DrvScannedMF> RemoveDuplicateMainframesWithSameName(List<DrvScannedMF> lstMainframes)
        {
            List<DrvScannedMF> lstNoDupeMainFrames = new List<DrvScannedMF>();
            foreach (DrvScannedMF mf in lstMainframes)
            {
                if (!lstNoDupeMainFrames.Exists((scannedMf) => scannedMf.Name == mf.Name))
                {
                    lstNoDupeMainFrames.Add(mf);
                }
            }

            return lstNoDupeMainFrames;
        }

        /// <summary>
        /// Builds the next device list from a fresh scan, reusing objects from the previous poll
        /// where it can.
        /// </summary>
        private List<DrvScannedMF> ScanForMainframes(List<DrvScannedMF> oldLstMainframes)
        {
            List<DrvScannedMF> lstNewScannedMFs = new List<DrvScannedMF>();

            try
            {
                List<APIWrapper.Interfaces.IDevice> lstDevices =
                WCommonApiFactory.Instance.CommonApiEnvironment.Scan();

                // A null scan result yields an empty list, which clears all stored devices.
                if (lstDevices != null)
                {
                    foreach (APIWrapper.Interfaces.IDevice dev in lstDevices)
                    {
                        
                            // Only add supported module types
                            if (CommonApiMFFactory.IsSupportedType(dev.ModuleType))
                            {
                                //See if it's already in the list (from a pervious poll)
                                DrvScannedMF scannedMf = oldLstMainframes.Where((item) => item.UUID == dev.UUID).FirstOrDefault();
                                //If it was already in the list and it's still flagged as "Connected" just re-use the old item.
                                if (scannedMf != null && scannedMf.IsConnected)
                                {
                                    // Reusing the old object keeps its connected flag and any open
                                    // connection. The match is by UUID only.
                                    lstNewScannedMFs.Add(scannedMf);
                                }
                                else
                                {
                                    // New devices, and known ones no longer flagged connected, get
                                    // a fresh object from the factory.
                                    lstNewScannedMFs.Add(CommonApiMFFactory.Create(dev));
                                }
                            }
                        }
                    }
            }
            catch (Exception exc)
            {
                // On any failure the previous list is returned, so a failed scan keeps the known
                // devices and their events are fired again.
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(exc);
                return oldLstMainframes;
            }

            return lstNewScannedMFs;
        }

        /// <summary>
        /// Returns null if the XML yields no address or no stored device has that UUID; the parsed
        /// pid is not used.
        /// </summary>
        private DrvScannedMF GetScannedMF(string argumentsXML)
        {
            DrvScannedMF scannedMf = null;
            string pid;
            string uuid;

            if (XMLHelper.GetAddressFromXML(argumentsXML, out pid, out uuid))
            {
                scannedMf = GetMainframeFromUUID(uuid);
            }
            return scannedMf;
        }

        /// <summary>
        /// Copies under the lock so LINQ searches run without the lock, on a list that a concurrent
        /// poll cannot change.
        /// </summary>
        private List<DrvScannedMF> GetCopyOfListOfMainframes()
        {
            List<DrvScannedMF> lstNewImmutableScannedMFs = new List<DrvScannedMF>();
            lock (m_Lock)
                lstNewImmutableScannedMFs.AddRange(m_lstScannedMainframes);
            return lstNewImmutableScannedMFs;
        }

        private DrvScannedMF GetMainframeFromUUID(string uuid)
        {
            // First exact UUID match, or null.
            return GetCopyOfListOfMainframes().Where((item) => item.UUID == uuid).FirstOrDefault();
        }

        public override void Reboot(string NameOrAddress, string Password)
        {
        }

        /// <summary>
        /// Reports the local machine and user as the owner only when the device itself says it is
        /// connected; otherwise both names are empty and IsConnected is false.
        /// </summary>
        public override void RequestConnectionStatus(string NameOrAddress, out string UserName, out string WorkstationName, out bool IsConnected)
        {
            UserName = string.Empty;
            WorkstationName = string.Empty;
            IsConnected = false;
            DrvScannedMF scannedMf = GetScannedMF(NameOrAddress);
            if (scannedMf != null)
            {
                IsConnected = scannedMf.IsConnectedStatus;
                if (IsConnected)
                {
                    WorkstationName = System.Environment.MachineName;
                    UserName = System.Environment.UserName;
                }

            }
        }

        public override void RequestCurrentVersion(out int nMajorVersion, out int nMinorVersion, out int nBuidNumber)
        {
            nMajorVersion = 1;
            nMinorVersion = 0;
            nBuidNumber = 0;
            // The build number is derived as 0 × 100000, then OR 0, which gives 0, so the reported
            // driver version is 1.0.0.
            nBuidNumber *= 100000;
            nBuidNumber |= 0;
        }

        /// <summary>
        /// All three parts stay 0 when the device is not found; otherwise they come from parsing
        /// the device's firmware string.
        /// </summary>
        public override void RequestFirmwareVersion(string NameOrAddress, out int nMajorVersion, out int nMinorVersion, out int nBuidNumber)
        {
            nMajorVersion = 0;
            nMinorVersion = 0;
            nBuidNumber = 0;
            DrvScannedMF scannedMf = GetScannedMF(NameOrAddress);
            if (scannedMf != null)
            {
                Helpers.Version fwVer = new Helpers.Version(scannedMf.FirmwareVersion);
                nMajorVersion = fwVer.Major;
                nMinorVersion = fwVer.Minor;
                nBuidNumber = fwVer.Build;
            }
        }

        /// <summary>
        /// Does the same UUID lookup as GetScannedMF and returns the device's mainframe XML, or an
        /// empty string.
        /// </summary>
        public override string RequestMainFrameInfo(string NameOrAddress, int NestingDepth)
        {
            string retVal = string.Empty;

            // The assertion only reports an empty argument; execution continues into the parse
            // below.
            percLib32.PERC_ASSERT(!string.IsNullOrEmpty(NameOrAddress), "CreateMFInfo. NameOrAddress is NULL or empty", percLib32.PercSeverity.ERR);

            string pid;
            string uuid;
            if (XMLHelper.GetAddressFromXML(NameOrAddress, out pid, out uuid))
            {
                DrvScannedMF scannedMF = GetMainframeFromUUID(uuid);
                if (scannedMF != null)
                {
                    retVal = scannedMF.GetMainframeXML();
                }
            }
            return retVal;
        }

        public override void RequestMainframeType(string NameOrAddress, out string Type)
        {
            Type = string.Empty;
            DrvScannedMF scannedMf = GetScannedMF(NameOrAddress);
            if (scannedMf != null)
            {
                Type = scannedMf.ModuleType;
            }
        }

        public override void GetCommunicationPort(string NameOrAddress, out int Port)
        {
            // -1 marks an unknown device.
            Port = -1;
            DrvScannedMF scannedMf = GetScannedMF(NameOrAddress);
            if (scannedMf != null)
            {
                Port = scannedMf.IPPort;
            }
        }

        public override void GetMainframe(string argumentsXML, out PerceptionDriver.IDrvCtrlMainFrame mainframe)
        {
            mainframe = null;
            DrvScannedMF scannedMf = GetScannedMF(argumentsXML);
            if (scannedMf != null)
            {
                // The factory returns null unless the device is the gateway type and its security
                // option is allowed, so mainframe can stay null even for a known device.
                mainframe = CommonApiMFFactory.CreateMainframe(argumentsXML, this, scannedMf);
            }
        }

        #region PlazaNetworkConfigInterface
        /// <summary>
        /// Always reports a custom protocol; assignments are ignored.
        /// </summary>
        public override PerceptionDriver.ConnectionProtocolType ConnectionProtocol
        {
            get
            {
                return PerceptionDriver.ConnectionProtocolType.CONNTYPE__CUSTOM;
            }
            set
            {
            }
        }

        protected override PlazaNetworkConfigResult ConfigureNetworkInternal(string UniqueIdentifier, PlazaNetworkIDMethod AddressingMethode, string Address, string SubnetMask)
        {
            // No network reconfiguration is performed; every request reports unconfigured.
            return PlazaNetworkConfigResult.CFG_RES__UNCONFIGURED;
        }

        public override bool ConnectionInfoSupported
        {
            get
            {
                return false;
            }
        }

        public override void GetConnectionInfo(System.Windows.Forms.IWin32Window Parent, ref string ArgumentsXML, out bool Canceled)
        {
            Canceled = false;
        }

        protected override PerceptionDriver.PlazaNetworkIDMethod[] GetSupportedNetworkAddressResolveMethods(string UniqueIdentifier)
        {
            // Only unknown and DHCP address resolution are offered.
            return new PlazaNetworkIDMethod[] { PlazaNetworkIDMethod.NIM_UNKNOWN, PlazaNetworkIDMethod.NIM_DHCP };
        }

        #endregion
        public override void PrepareData()
        {
            // Base preparation runs first, then the Common API environment's.
            base.PrepareData();

            WCommonApiFactory.Instance.CommonApiEnvironment.PrepareData();
        }

        /// <summary>
        /// Runs before the mainframes handle the new state. On STOP, acquisition is stopped first;
        /// RUN and PAUSE need nothing here. Any exception is reported and returns false.
        /// </summary>
        protected override bool UpdateRecordingStateInternalPreMainframes(Recording_State newState)
        {
            try
            {
                switch (newState)
                {
                    case Recording_State.RECORDING_STATE__RUN:
                        break;
                    case Recording_State.RECORDING_STATE__PAUSE:
                        break;
                    case Recording_State.RECORDING_STATE__STOP:
                        WCommonApiFactory.Instance.CommonApiEnvironment.StopDaq();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(exc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs after the mainframes handle the new state. Acquisition is prepared and then started
        /// only when CurrentRecordingState is STOP, so a change between RUN and PAUSE leaves it
        /// running. PrepareDaq has to come before StartDaq; any exception is reported and returns
        /// false.
        /// </summary>
        protected override bool UpdateRecordingStateInternalPostMainframes(Recording_State newState)
        {

            //Stop only happens after pause, so I'm ignoring stop.
            try
            {
                switch (newState)
                {
                    case Recording_State.RECORDING_STATE__RUN:
                    case Recording_State.RECORDING_STATE__PAUSE:
                        if (CurrentRecordingState == Recording_State.RECORDING_STATE__STOP)
                        {
                            WCommonApiFactory.Instance.CommonApiEnvironment.PrepareDaq();
                            {
                                WCommonApiFactory.Instance.CommonApiEnvironment.StartDaq();
                            }
                        }
                        break;
                    case Recording_State.RECORDING_STATE__STOP:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(exc);
                return false;
            }

            return true;
        }

        protected override void EndMainframeIndentificationInternal(string UniqueIdentifier)
        {
        }

        protected override void StartMainframeIndentificationInternal(string UniqueIdentifier)
        {
        }

        protected override PlazaIdentificationMethod CanIdentifyHardwareInternal()
        {
            // Hardware identification is not offered, which matches the empty start and end
            // identification methods.
            return PlazaIdentificationMethod.PLZ_IDENTIFY_NONE;
        }

        protected override void GetConnectionStatusInternal(string Identifier, out PlazaCommunicationStatus Status)
        {
            // Connection status is never reported beyond CST_NONE.
            Status = PlazaCommunicationStatus.CST_NONE;
        }
    }
}
