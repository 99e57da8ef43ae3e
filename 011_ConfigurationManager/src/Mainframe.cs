/*
 * Models one mainframe and its recorders, read from and written to the Mainframe element of an XML
 * configuration file. The XML constructor first pulls out the Recorders child to build Recorder
 * objects, stores the remaining inner XML, and then reads each known element through the property
 * setters, which normalise flags and raise the dirty mark. Save rebuilds the element from that
 * stored XML, overwrites the known elements with current values, and appends a fresh Recorders
 * list. Setting MainframeType checks the requested type against the recorder count and the
 * master/slave flag and may store a larger type instead.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace ConfigurationManager
{
    public class Mainframe
    {
        #region Internal Variables
        private const string XML_MAINFRAMETYPE = "MainframeType";
        private const string XML_NETWORKNAME = "NetworkName";
        private const string XML_SERIALNUMBER = "SerialNumber";
        private const string XML_IPADDRESS = "IPAddress";
        private const string XML_SUBNETMASK = "SubnetMask";
        private const string XML_DEFAULTGATEWAY = "DefaultGateway";
        private const string XML_DHCP = "DHCP";
        private const string XML_SCSI = "SCSI";
        private const string XML_GPS = "GPS";
        private const string XML_IRIG = "IRIG";
        private const string XML_MASTERSLAVE = "MasterSlave";
        private const string XML_DISKSIZE1 = "DiskSize1";
        private const string XML_DISKSIZE2 = "DiskSize2";
        private const string XML_REVISION = "Revision";
        private const string XML_EXTENDEDNETWORK = "ExtendedNetwork";

        private string m_strName = string.Empty;
        private string m_strPartNumber = string.Empty;
        private string m_strOptionsPartNumber = string.Empty;
        private string m_strSerialNumber = string.Empty;
        /// <summary>
        /// Network settings are kept as plain text and written back unchanged; the setters do no
        /// format check.
        /// </summary>
        private string m_strIPAddress = "0.0.0.0";
        private string m_strSubnetMask = "0.0.0.0";
        private string m_strDefaultGateway = "0.0.0.0";
        private int m_nMainframeType;
        private int m_nDHCP = (-1);   // -1 enabled, 0 disabled
        private int m_nSCSI = 0;    // -1 installed, 0 not installed
        private int m_nGPS = 0;    // -1 installed, 0 not installed
        private int m_nIRIG = 0; // -1 installed, 0 not installed
        private int m_nMasterSlave = 0;
        private int m_nRevision;
        private double m_dDiskSize1 = 0.0f;
        private double m_dDiskSize2 = 0.0f;
        private int m_nExtendedNetwork = 0; // -1 Extended, 0 Not extended

        /// <summary>
        /// Inner XML of the source Mainframe element with Recorders removed; Save starts from it,
        /// so elements this class does not read survive a load and save.
        /// </summary>
        private string m_strOrgXMLConfig = string.Empty;

        private List<Recorder> m_Recorders;
        /// <summary>
        /// Raised by any setter that changes a value and by adding or removing recorders; cleared
        /// at the end of the XML constructor and after saving to a file.
        /// </summary>
        private bool m_bDirty;
        #endregion
        #region Constructors
        public Mainframe()
        {
            m_Recorders = new List<Recorder>();
        }
        /// <summary>
        /// Builds from a Mainframe element; a null node gives the same empty object as the default
        /// constructor. Recorders are read before the scalar elements because the MainframeType
        /// setter checks the recorder count, and MasterSlave is read before MainframeType because
        /// that check also uses it. A value XmlConvert cannot parse throws out of the constructor.
        /// </summary>
        public Mainframe(XmlNode xmlNodeMainFrame)
            : this()
        {
            if (xmlNodeMainFrame == null)
                return;
            // Read all Recorder Configuration from the XML File
            XmlNode xmlNodeReccorders = xmlNodeMainFrame.SelectSingleNode("Recorders");
            if (xmlNodeReccorders != null)
            {
                // The .//Recorder path finds Recorder elements at any depth beneath Recorders, not
                // only direct children, in document order.
                XmlNodeList xmlRecords = xmlNodeReccorders.SelectNodes(".//Recorder");
                if (xmlRecords != null)
                {
                    foreach (XmlNode xmlNode in xmlRecords)
                    {
                        m_Recorders.Add(new Recorder(xmlNode)); 
                    }
                }
                // It's been used, we can get rid of it now.
                xmlNodeMainFrame.RemoveChild(xmlNodeReccorders);
            }

            // The snapshot is taken after Recorders has been removed, so Save's fresh Recorders
            // list is not written beside an old copy. The removal also changes the caller's
            // XmlDocument.
            m_strOrgXMLConfig = xmlNodeMainFrame.InnerXml;

            // Step through the whole CONFIGRUATION file from Perception Reading all known values
            XmlNode xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_MASTERSLAVE);
            if (xmlNode2 != null)
                MasterSlave = XmlConvert.ToInt32(xmlNode2.InnerXml);
            // The setter may replace the stored type with one that fits the recorder count; for
            // example, a file asking for type 2 (limit five) with six recorders loads as type 0.
            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_MAINFRAMETYPE);
            if (xmlNode2 != null)
                MainframeType = XmlConvert.ToInt32(xmlNode2.InnerXml);
                xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_NETWORKNAME);
            if (xmlNode2 != null)
                NetworkName = xmlNode2.InnerXml;
                xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_SERIALNUMBER);
            if (xmlNode2 != null)
                SerialNumber = xmlNode2.InnerXml;
            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_IPADDRESS);
            if (xmlNode2 != null)
                IPAddress = xmlNode2.InnerXml;
            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_SUBNETMASK);
            if (xmlNode2 != null)
                SubnetMask = xmlNode2.InnerXml;
            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_DEFAULTGATEWAY);
            if (xmlNode2 != null)
                DefaultGateway = xmlNode2.InnerXml;
            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_DHCP);
            if (xmlNode2 != null)
                DHCP = XmlConvert.ToInt32(xmlNode2.InnerXml);

            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_SCSI);
            if (xmlNode2 != null)
                SCSI = XmlConvert.ToInt32(xmlNode2.InnerXml);
            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_GPS);
            if (xmlNode2 != null)
                GPS = XmlConvert.ToInt32(xmlNode2.InnerXml);
            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_IRIG);
            if (xmlNode2 != null)
                IRIG = XmlConvert.ToInt32(xmlNode2.InnerXml);

            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_DISKSIZE1);
            if (xmlNode2 != null)
                DiskSize1 = XmlConvert.ToDouble(xmlNode2.InnerXml);
            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_DISKSIZE2);
            if (xmlNode2 != null)
                DiskSize2 = XmlConvert.ToDouble(xmlNode2.InnerXml);
            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_REVISION);
            if (xmlNode2 != null)
                Revision = XmlConvert.ToInt32(xmlNode2.InnerXml);

            xmlNode2 = xmlNodeMainFrame.SelectSingleNode(XML_EXTENDEDNETWORK);
            if (xmlNode2 != null)
                ExtendedNetwork = XmlConvert.ToInt32(xmlNode2.InnerXml);
            // Old IFE style mainframe?
            if (xmlNodeMainFrame.SelectSingleNode(XML_REVISION) == null && !string.IsNullOrEmpty(SerialNumber))
                if (SerialNumber.StartsWith("IFE", StringComparison.OrdinalIgnoreCase))
                    Revision = 2;
            // Setters above raise the dirty mark while loading, including when the type is
            // coerced, so it is cleared here and a freshly loaded mainframe starts clean. Just
            // before this, a file with no Revision element and a serial number starting with IFE,
            // in any case, is given revision 2, which also makes SCSI read as 0.
            m_bDirty = false;
        }
        #endregion
        #region Accesors and Mutators
        internal Boolean Dirty
        {
            get { return m_bDirty; }
            set { m_bDirty = value; }
        }
        /// <summary>
        /// Stores whatever CheckMainframeType returns rather than the requested value. The dirty
        /// mark is raised only when the request was coerced to another type; storing an accepted
        /// type that differs from the old one leaves the mark as it was.
        /// </summary>
        public int MainframeType
        {
            get {  return m_nMainframeType; }
            set
            {
                m_nMainframeType = CheckMainframeType(value);
                if (m_nMainframeType != value)
                    m_bDirty = true;
            }
        }

        private const int MAX_RECORDERCOUNT_GEN2I = 2;
        private const int MAX_RECORDERCOUNT_GEN3I = 3;
        private const int MAX_RECORDERCOUNT_GEN3T = 3;
        private const int MAX_RECORDERCOUNT_GEN5I = 5;
        private const int MAX_RECORDERCOUNT_GEN7T = 7;
        private const int MAX_RECORDERCOUNT_GEN16T = 16;

        private const int MFTYPE_GEN3T = 6;
        private const int MFTYPE_GEN7i = 5;
        private const int MFTYPE_GEN3i = 4;
        private const int MFTYPE_GEN2i = 3;
        private const int MFTYPE_GEN5I = 2;
        private const int MFTYPE_GEN16T = 1;
        private const int MFTYPE_GEN7T = 0;

        /// <summary>
        /// CheckMainframeType indexes this table directly, so a type code not listed here throws
        /// KeyNotFoundException out of the MainframeType setter. Both 7-recorder type codes share
        /// one limit.
        /// </summary>
        private Dictionary<int, int> m_dctMfTypeMaxRecorders = 
            new Dictionary<int, int> 
            { 
                { MFTYPE_GEN2i, MAX_RECORDERCOUNT_GEN2I }, 
                { MFTYPE_GEN3i, MAX_RECORDERCOUNT_GEN3I }, 
                { MFTYPE_GEN3T, MAX_RECORDERCOUNT_GEN3T }, 
                { MFTYPE_GEN5I, MAX_RECORDERCOUNT_GEN5I }, 
                { MFTYPE_GEN7T, MAX_RECORDERCOUNT_GEN7T }, 
                { MFTYPE_GEN7i, MAX_RECORDERCOUNT_GEN7T }, 
                { MFTYPE_GEN16T, MAX_RECORDERCOUNT_GEN16T }, 
            };
        /// <summary>
        /// CheckMainframeType will determine if the mainframe type selected will support
        /// the number of recorders currently registered.  The actual Mainframe type will
        /// not be changed, the assumption is that the caller will be displaying the result
        /// and coercing the user into making the correct adjustment.
        /// </summary>
        /// <param name="value"> </param>
        /// <returns>The sutiable mainframe type will be returned, should the 
        /// value passed in not be appropriate</returns>
        private int CheckMainframeType(int value)
        {
            if (m_Recorders == null)
                return MFTYPE_GEN7T;

            int nMfRetVal = value;

            int nMfMax = m_dctMfTypeMaxRecorders[nMfRetVal];

            int nRecCount = m_Recorders.Count;
            // A master/slave unit lowers the thresholds below by one. Example: with master/slave
            // set, five recorders and type 3 (limit two) requested, 5 exceeds 2, is within 16 - 1,
            // is not above 7, but is above 5 - 1, so type 0 is returned.
            int nMasterSlaveOffset = 0 ;
            if (MasterSlave != 0)
                nMasterSlaveOffset = -1; // subtract a blade if it's a master slave unit.

            // The requested type is kept whenever the count fits its own limit; the master/slave
            // offset is not applied to this test.
            if (nRecCount <= nMfMax)
                return nMfRetVal;

            if (nRecCount <= 0 || nRecCount > MAX_RECORDERCOUNT_GEN16T + nMasterSlaveOffset)
            {
                nMfRetVal = MFTYPE_GEN16T;
                return nMfRetVal;
            }

            // Otherwise a type is chosen by count: above 7 gives type 1, above 5 plus offset gives
            // type 0, above 2 plus offset gives type 2. Without master/slave, three recorders on a
            // type 3 request give type 2.
            if (nRecCount > MAX_RECORDERCOUNT_GEN7T )
                nMfRetVal = MFTYPE_GEN16T;
            else if (nRecCount > (MAX_RECORDERCOUNT_GEN5I + nMasterSlaveOffset))
                nMfRetVal = MFTYPE_GEN7T;
            else if (nRecCount > (MAX_RECORDERCOUNT_GEN2I + nMasterSlaveOffset))
                nMfRetVal = MFTYPE_GEN5I;

        
            return nMfRetVal;
        }
        public string NetworkName
        {
            get { return m_strName; }
            set 
            {
                // The comparison is with the cleaned text; an empty input becomes null through
                // MakeValidString, and a null input throws there.
                string temp = MakeValidString(value);
                if (temp != m_strName)
                {
                    m_strName = temp;
                    m_bDirty = true;
                }
            }
        }
        public string SerialNumber
        {
            get {  return m_strSerialNumber; }
            set 
            {  
                // string.Compare without options is culture-sensitive and case-sensitive, so a
                // change of letter case alone counts as a change and marks dirty.
                if (string.Compare(m_strSerialNumber, value) != 0)
                {
                    m_strSerialNumber = value;
                    m_bDirty = true;
                }
            }
        }
        public string IPAddress
        {
            get { return m_strIPAddress; }
            set 
            {
                if (string.Compare(m_strIPAddress, value) != 0)
                {
                    m_strIPAddress = value;
                    m_bDirty = true;
                }
            }
        }
        public string SubnetMask
        {
            get { return m_strSubnetMask; }
            set 
            {
                if (string.Compare(m_strSubnetMask, value) != 0)
                {
                    m_strSubnetMask = value;
                    m_bDirty = true;
                }
            }
        }
        public string DefaultGateway
        {
            get { return m_strDefaultGateway; }
            set 
            {
                if (string.Compare(m_strDefaultGateway, value) != 0)
                {
                    m_strDefaultGateway = value;
                    m_bDirty = true;
                }
            }
        }
        /// <summary>
        /// Flag setters store any nonzero value as -1 and zero as 0, so 1 and -1 are the same
        /// setting and the stored flag is always 0 or -1. SCSI, GPS, IRIG, MasterSlave and
        /// ExtendedNetwork follow the same pattern.
        /// </summary>
        public int DHCP
        {
            get { return m_nDHCP; }
            set 
            {
                int newDHCP = 0;
                if (value != 0)
                    newDHCP = -1;
                if (m_nDHCP != newDHCP)
                {
                    m_nDHCP = newDHCP;
                    m_bDirty = true;
                }
            }
        }
        public int SCSI
        {
            get 
            {
                // GEN2i do not have a SCSI card no matter what the configuration says.
                if (Revision == 2)
                    return 0;
                // Save writes this getter's value, so a revision 2 unit is saved with SCSI 0 even
                // when the stored flag is -1.
                return m_nSCSI; 
            }
            set 
            {
                int newSCSI = 0;
                if (value!= 0)
                    newSCSI = -1;
                if (m_nSCSI != newSCSI)
                {
                    m_nSCSI = newSCSI;
                    m_bDirty = true;
                }
            }
        }
        public int GPS
        {
            get { return m_nGPS; }
            set 
            {
                int newGPS = 0;
                if (value != 0)
                    newGPS = -1;
                if (m_nGPS  != newGPS)
                {
                    m_nGPS = newGPS;
                    m_bDirty = true;
                }
            }
        }
        public int IRIG
        {
            get
            {
                // Reports -1 whenever GPS is installed, whatever the stored IRIG flag, and Save
                // writes this reported value; the setter still compares against the stored flag.
                if (GPS == 0 && m_nIRIG == 0)
                    return 0;
                else
                    return -1;
            }
            set 
            {
                int newIRIG = 0;
                if (value != 0)
                    newIRIG = -1;
                if (newIRIG != m_nIRIG)
                {
                    m_nIRIG = newIRIG;
                    m_bDirty = true;
                }
            }
        }
        /// <summary>
        /// Also read by CheckMainframeType, but changing it does not recheck the current
        /// MainframeType; only the next MainframeType assignment sees it.
        /// </summary>
        public int MasterSlave
        {
            get { return m_nMasterSlave; }
            set 
            {
                int newMasterSlave = 0;
                if (value != 0)
                    newMasterSlave = -1;
                if (newMasterSlave != m_nMasterSlave) 
                {
                    m_nMasterSlave = newMasterSlave;
                    m_bDirty = true;
                }
            }
        }
        public double DiskSize1
        {
            get { return m_dDiskSize1; }
            set 
            {
                // Disk sizes use exact double equality, so any tiny difference counts as a change.
                if (m_dDiskSize1 != value)
                {
                    m_dDiskSize1 = value;
                    m_bDirty = true;
                }
            }
        }
        public double DiskSize2
        {
            get { return m_dDiskSize2; }
            set 
            {
                if (m_dDiskSize2 != value)
                {
                    m_dDiskSize2 = value;
                    m_bDirty = true;
                }
            }
        }

        public int Revision
        {
            get { return m_nRevision; }
            set 
            {
                if (m_nRevision != value) 
                {
                    m_nRevision = value;
                    m_bDirty = true;
                }
            }
        }

        public int ExtendedNetwork
        {
            get { return m_nExtendedNetwork; }
            set 
            {
                int newValue = 0;
                if (value != 0)
                    newValue = -1;
                if (newValue != m_nExtendedNetwork)
                {
                    m_nExtendedNetwork = newValue;
                    m_bDirty = true;
                }
            }
        }

        public int RecorderCount
        {
            get {  return m_Recorders.Count; }
        }
        /// <summary>
        /// Returns a new array on each call; adding to or removing from it does not touch the
        /// mainframe, so changes go through AddRecorder and RemoveRecorder.
        /// </summary>
        public Recorder[] Recorders
        {
            get { return m_Recorders.ToArray(); }
        }

        #endregion
        #region Public Methods
        
        /// <summary>
        /// Writes this mainframe as the root element of a new document, replacing the file, and
        /// then clears the dirty mark; an exception from XmlDocument.Save leaves the mark set.
        /// </summary>
        internal void Save(string strFilename)
        {
            XmlDocument xmlDoc = new XmlDocument();

            Save(xmlDoc, null);
            
            xmlDoc.Save(strFilename);
            m_bDirty = false;
        }
        /// <summary>
        /// Reads the first Mainframe element anywhere in the document. A file without one gives an
        /// empty Mainframe rather than null; a missing file, bad XML or an unparsable value is
        /// handed to PERC_ASSERT_FAILURE_EXCEPTION and null is returned.
        /// </summary>
        internal static Mainframe Load(string strFilename)
        {
            Mainframe mainframe = null;
            FileStream fileStream = null;

            try
            {
                fileStream = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
                if (fileStream == null)
                    return mainframe;
                fileStream.Position = 0;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(fileStream);

                XmlNode xmlNode = xmlDoc.SelectSingleNode("//Mainframe");
                mainframe = new Mainframe(xmlNode);
                
                fileStream.Dispose();
            }
            catch (Exception ex)
            {
                Perception.Win32.percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }
            return mainframe;
        }
        #endregion
        #region Internal Methods
        /// <summary>
        /// Starts from the stored original inner XML, then takes each known element from
        /// Configuration.GetOrCreateNode and, when a node comes back, gives it the current value,
        /// so unknown elements keep their place and content. The element is attached to
        /// xmlNodeParent, or becomes the document root when that is null, and the Recorders element
        /// is appended last, with each recorder saving itself into it.
        /// </summary>
        internal void Save(XmlDocument xmlDoc, XmlElement xmlNodeParent)
        {
            XmlNode xmlNode = xmlDoc.CreateElement("Mainframe");
            if (!string.IsNullOrEmpty(m_strOrgXMLConfig))
            {
                xmlNode.InnerXml = m_strOrgXMLConfig;
            }

            XmlNode xmlMf = Configuration.GetOrCreateNode(XML_MAINFRAMETYPE, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = XmlConvert.ToString(MainframeType);
            xmlMf = Configuration.GetOrCreateNode(XML_NETWORKNAME, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = NetworkName;
            xmlMf = Configuration.GetOrCreateNode(XML_SERIALNUMBER, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = SerialNumber;
            xmlMf = Configuration.GetOrCreateNode(XML_IPADDRESS, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = IPAddress;
            xmlMf = Configuration.GetOrCreateNode(XML_SUBNETMASK, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = SubnetMask;
            xmlMf = Configuration.GetOrCreateNode(XML_DEFAULTGATEWAY, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = DefaultGateway;
            xmlMf = Configuration.GetOrCreateNode(XML_DHCP, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = XmlConvert.ToString(DHCP);

            xmlMf = Configuration.GetOrCreateNode(XML_SCSI, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = XmlConvert.ToString(SCSI);
            xmlMf = Configuration.GetOrCreateNode(XML_GPS, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = XmlConvert.ToString(GPS);
            xmlMf = Configuration.GetOrCreateNode(XML_IRIG, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = XmlConvert.ToString(IRIG);

            xmlMf = Configuration.GetOrCreateNode(XML_MASTERSLAVE, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = XmlConvert.ToString(MasterSlave);
            xmlMf = Configuration.GetOrCreateNode(XML_DISKSIZE1, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = XmlConvert.ToString(DiskSize1);
            xmlMf = Configuration.GetOrCreateNode(XML_DISKSIZE2, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = XmlConvert.ToString(DiskSize2);
            xmlMf = Configuration.GetOrCreateNode(XML_REVISION, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = XmlConvert.ToString(Revision);

            xmlMf = Configuration.GetOrCreateNode(XML_EXTENDEDNETWORK, xmlDoc, xmlNode);
            if (xmlMf != null)
                xmlMf.InnerXml = XmlConvert.ToString(ExtendedNetwork);

            if (xmlNodeParent == null)
                xmlDoc.AppendChild(xmlNode);
            else
                xmlNodeParent.AppendChild(xmlNode);

            XmlNode xmlNodeDoScript = xmlDoc.CreateElement("Recorders");
            xmlNode.AppendChild(xmlNodeDoScript);
            
            foreach (Recorder recorder in m_Recorders)
            {
                recorder.Save(xmlDoc, xmlNodeDoScript);
            }
        }
        internal string MakeValidString(string szCheck)
        {
            string szRetString = null;
            // Replaces every character above 0x7F, every backslash and every forward slash with an
            // underscore and copies the rest; for example, A/B becomes A_B. The result starts as
            // null and grows by concatenation, so an empty input returns null and a null input
            // throws NullReferenceException.
            for (int i = 0; i < szCheck.Length; i++)
            {
                if (((szCheck[i] > 0x7F) || (szCheck[i] == '\\') || (szCheck[i] == '/')))
                    szRetString += "_";
                else
                    szRetString += szCheck[i].ToString();
            }
            return (szRetString);
        }

        internal void AddRecorder(Recorder RecorderConfig)
        {
            // Removing first means a recorder already in the list, as judged by Equals, is moved
            // to the end instead of appearing twice.
            m_Recorders.Remove(RecorderConfig);
            m_Recorders.Add(RecorderConfig);
            Dirty = true;
        }
        internal void RemoveRecorder(Recorder RecorderConfig)
        {
            m_Recorders.Remove(RecorderConfig);
            // The dirty mark is raised whenever the argument is non-null, even if it was not in
            // the list.
            if (RecorderConfig != null)
                Dirty = true;

        }
        #endregion
    }
}
