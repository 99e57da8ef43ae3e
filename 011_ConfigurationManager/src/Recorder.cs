/*
 * Holds the settings of one recorder module and moves them between three forms: an XML "Recorder"
 * element, a RecorderOptions object, and the typed properties in between. Load reads each known
 * child element into its property and also keeps the element's raw inner XML. While that raw text
 * is non-empty, Save writes it back unchanged. Save builds the children from the properties only
 * when the raw text is empty. CopyFromOptions empties the raw text, so a recorder filled from
 * options is saved from its properties. Several int settings are stored as flags, 0 or -1, and SMF
 * is kept as a bool shown as "True" or "False".
 */
using System.Xml;

namespace ConfigurationManager
{
    public class Recorder
    {
        private int m_nRecorderType = 0;
        private int m_nChannelCount = 0;
        private int m_nXT = 0;
        private int m_nAmplifierType = 0;
        private int m_nSlot = 0;
        private int m_nNumSlots = 0;
        private int m_nFiber = 0;
        private int m_nHvOptical = 0;
        private int m_nIsolation = 0;
        private int m_nMaxSamplerate = 0;
        private int m_nMemoryLength = 0;
        private string m_strPartNumber = string.Empty;
        /// <summary>
        /// Backing flag for SMF; the property exposes it only as the strings "True" and "False".
        /// </summary>
        private bool m_bSMF = false;
        private string m_strSerialNumber = string.Empty;
        /// <summary>
        /// Raw inner XML of the element the recorder was loaded from. When it is non-empty, Save
        /// writes it back instead of the properties, and only CopyFromOptions empties it again.
        /// </summary>
        private string m_strOrgXMLConfig = string.Empty;

        /// <summary>
        /// Child element names, shared by Load and Save so both read and write the same tags.
        /// </summary>
        const string XML_RECORDERTYPE = "RecorderType";
        const string XML_CHANNELCOUNT = "ChannelCount";
        const string XML_XT = "XT";
        const string XML_SMF = "SMF";
        const string XML_AMPLIFIERTYPE = "AmplifierType";
        const string XML_SLOT = "Slot";
        const string XML_MAXSAMPLERATE = "MaxSampleRate";
        const string XML_NUMSLOTS = "NumSlots";
        const string XML_SERIALNUMBER = "SerialNumber";
        const string XML_MEMORYLENGTH = "MemoryLength";
        const string XML_ISOLATION = "Isolation";
        const string XML_FIBER = "Fiber";
        const string XML_HVOPTICAL = "HvOptical";

        public Recorder()
        {
        }

        /// <summary>
        /// RecorderOptions has no Slot, SMF or SerialNumber, so a recorder built here keeps Slot 0,
        /// SMF "False" and an empty serial number.
        /// </summary>
        public Recorder(RecorderOptions Options)
        {
            CopyFromOptions(Options);
        }

        public Recorder(XmlNode xmlNodeRec) : this()
        {
            Load(xmlNodeRec);
        }

        private void Load(XmlNode xmlNodeRec)
        {
            // Captured before any parsing, so the element's children are kept verbatim, including
            // ones this method does not read. If the element has no children this is empty, and
            // Save then authors the XML from the properties instead.
            m_strOrgXMLConfig = xmlNodeRec.InnerXml;
            // Each element is optional: when SelectSingleNode finds none, the property keeps its
            // current value, zero or empty for a new object. XmlConvert.ToInt32 throws on text
            // that is not an integer, such as "1.5", which leaves the later elements unread.
            XmlNode xmlNode = xmlNodeRec.SelectSingleNode(XML_RECORDERTYPE);
            if (xmlNode != null)
                RecorderType = XmlConvert.ToInt32(xmlNode.InnerXml);
            xmlNode = xmlNodeRec.SelectSingleNode(XML_CHANNELCOUNT);
            if (xmlNode != null)
                ChannelCount = XmlConvert.ToInt32(xmlNode.InnerXml);
            xmlNode = xmlNodeRec.SelectSingleNode(XML_XT);
            // Goes through the XT setter, so any non-zero text such as "3" is stored as -1.
            if (xmlNode != null)
                XT = XmlConvert.ToInt32(xmlNode.InnerXml);
            xmlNode = xmlNodeRec.SelectSingleNode(XML_SMF);
            // The setter compares exactly against "True", so "true" or "1" in the XML loads as
            // false.
            if (xmlNode != null)
                SMF = xmlNode.InnerXml;
            xmlNode = xmlNodeRec.SelectSingleNode(XML_AMPLIFIERTYPE);
            if (xmlNode != null)
                AmplifierType = XmlConvert.ToInt32(xmlNode.InnerXml);
            xmlNode = xmlNodeRec.SelectSingleNode(XML_SLOT);
            if (xmlNode != null)
                Slot = XmlConvert.ToInt32(xmlNode.InnerXml);
            xmlNode = xmlNodeRec.SelectSingleNode(XML_MAXSAMPLERATE);
            if (xmlNode != null)
                MaxSampleRate = XmlConvert.ToInt32(xmlNode.InnerXml);
            xmlNode = xmlNodeRec.SelectSingleNode(XML_NUMSLOTS);
            if (xmlNode != null)
                NumSlots = XmlConvert.ToInt32(xmlNode.InnerXml);
            xmlNode = xmlNodeRec.SelectSingleNode(XML_SERIALNUMBER);
            if (xmlNode != null)
                SerialNumber = xmlNode.InnerXml;
            xmlNode = xmlNodeRec.SelectSingleNode(XML_MEMORYLENGTH);
            if (xmlNode != null)
                MemoryLength = XmlConvert.ToInt32(xmlNode.InnerXml);
            xmlNode = xmlNodeRec.SelectSingleNode(XML_ISOLATION);
            if (xmlNode != null)
                Isolation = XmlConvert.ToInt32(xmlNode.InnerXml);
            xmlNode = xmlNodeRec.SelectSingleNode(XML_FIBER);
            if (xmlNode != null)
                Fiber = XmlConvert.ToInt32(xmlNode.InnerXml);
            xmlNode = xmlNodeRec.SelectSingleNode(XML_HVOPTICAL);
            if (xmlNode != null)
                HvOptical = XmlConvert.ToInt32(xmlNode.InnerXml);
        }

        internal void Save(XmlDocument xmlDoc, XmlNode xmlNodeParent)
        {
            XmlNode xmlNodeNewRec = xmlDoc.CreateElement("Recorder");

            //  if we don't have an original xml or if the config has
            //  been edited we go through and author our current config
            //  otherwise, we just save the original setup
            if (string.IsNullOrEmpty(m_strOrgXMLConfig))
            {
                // Each setting is written through Configuration.GetOrCreateNode under the new
                // element, and is left out if that call returns null. PartNumber is not among
                // them, so it is neither written here nor read back by Load.
                XmlNode xmlNodeTemp = Configuration.GetOrCreateNode(XML_RECORDERTYPE, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = XmlConvert.ToString(RecorderType);
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_CHANNELCOUNT, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = XmlConvert.ToString(ChannelCount);
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_XT, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = XmlConvert.ToString(XT);
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_SMF, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = SMF;
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_AMPLIFIERTYPE, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = XmlConvert.ToString(AmplifierType);
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_SLOT, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = XmlConvert.ToString(Slot);
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_MAXSAMPLERATE, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = XmlConvert.ToString(MaxSampleRate);
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_NUMSLOTS, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = XmlConvert.ToString(NumSlots);
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_SERIALNUMBER, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = SerialNumber;
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_MEMORYLENGTH, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = XmlConvert.ToString(MemoryLength);
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_ISOLATION, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = XmlConvert.ToString(Isolation);
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_FIBER, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = XmlConvert.ToString(Fiber);
                xmlNodeTemp = Configuration.GetOrCreateNode(XML_HVOPTICAL, xmlDoc, xmlNodeNewRec);
                if (xmlNodeTemp != null)
                    xmlNodeTemp.InnerXml = XmlConvert.ToString(HvOptical);
            }
            else
            {
                // The raw text replaces all children at once. The internal setters of XT, Slot and
                // SerialNumber do not empty m_strOrgXMLConfig, so values set through them after
                // Load do not appear in this output.
                xmlNodeNewRec.InnerXml = m_strOrgXMLConfig;
            }

            // Runs in both branches, so each Save call adds exactly one "Recorder" element to the
            // parent.
            xmlNodeParent.AppendChild(xmlNodeNewRec);
        }

        /// <summary>
        /// Copies every shared setting except SMF, Slot and SerialNumber, which keep their values.
        /// The flag setters normalize the option values, so for example a Fiber of 2 is stored as
        /// -1.
        /// </summary>
        internal void CopyFromOptions(RecorderOptions Options)
        {
            PartNumber = Options.PartNumber;
            RecorderType = Options.RecorderType;
            ChannelCount = Options.ChannelCount;
            XT = Options.XT;
            AmplifierType = Options.AmplifierType;
            MaxSampleRate = Options.MaxSampleRate;
            NumSlots = Options.NumSlots;
            MemoryLength = Options.MemoryLength;
            Isolation = Options.Isolation;
            Fiber = Options.Fiber;
            HvOptical = Options.HvOptical;

            // Emptying the raw XML makes the next Save author the element from these values rather
            // than writing back what Load read.
            m_strOrgXMLConfig = string.Empty;
        }

        /// <summary>
        /// Set only by CopyFromOptions and absent from the XML, so a recorder built from an XML
        /// node has an empty PartNumber.
        /// </summary>
        internal string PartNumber
        {
            get { return m_strPartNumber; }
            private set
            {
                m_strPartNumber = value;
            }
        }
        public int RecorderType
        {
            get { return m_nRecorderType; }
            private set
            {
                if (m_nRecorderType != value)
                {
                    m_nRecorderType = value;
                }
            }
        }
        public int ChannelCount
        {
            get { return m_nChannelCount; }
            private set
            {
                if (m_nChannelCount != value)
                {
                    m_nChannelCount = value;
                }
            }
        }
        public int XT
        {
            get { return m_nXT; }
            internal set
            {
                // 0 stays 0 and any other value, positive or negative, becomes -1, so the getter
                // returns only 0 or -1.
                int nValue = value == 0 ? 0 : -1;
                if (nValue != m_nXT)
                {
                    m_nXT = nValue;
                }
            }
        }
        public string SMF
        {
            get
            {
                // These are the same strings the setter accepts, so a saved "True" loads back as
                // true.
                return m_bSMF ? "True" : "False";
            }
            private set
            {
                // Only the exact, case-sensitive "True" gives true; null, "true" and "False" all
                // give false.
                bool bValue = value == "True" ? true : false;
                if (bValue != m_bSMF)
                {
                    m_bSMF = bValue;
                }
            }
        }
        public int AmplifierType
        {
            get { return m_nAmplifierType; }
            private set
            {
                if (m_nAmplifierType != value)
                {
                    m_nAmplifierType = value;
                }
            }
        }
        public int Slot
        {
            get { return m_nSlot; }
            internal set
            {
                if (m_nSlot != value)
                {
                    m_nSlot = value;
                }
            }
        }
        public int MaxSampleRate
        {
            get { return m_nMaxSamplerate; }
            private set
            {
                if (m_nMaxSamplerate != value)
                {
                    m_nMaxSamplerate = value;
                }
            }
        }
        public int NumSlots
        {
            get { return m_nNumSlots; }
            private set
            {
                if (m_nNumSlots != value)
                {
                    m_nNumSlots = value;
                }
            }
        }
        public string SerialNumber
        {
            get { return m_strSerialNumber; }
            internal set
            {
                // string.Compare orders null before any string, so setting null over a non-null
                // serial number counts as a change and is stored.
                if (string.Compare(m_strSerialNumber, value) != 0)
                {
                    m_strSerialNumber = value;
                }
            }
        }
        public int MemoryLength
        {
            get { return m_nMemoryLength; }
            private set
            {
                if (m_nMemoryLength != value)
                {
                    m_nMemoryLength = value;
                }
            }
        }
        public int Isolation
        {
            get { return m_nIsolation; }
            private set
            {
                // Same 0/-1 normalization as XT: a loaded Isolation of 1 reads back as -1, and
                // Save writes "-1".
                int nValue = value == 0 ? 0 : -1;
                if (nValue != m_nIsolation)
                {
                    m_nIsolation = nValue;
                }
            }
        }
        public int Fiber
        {
            get { return m_nFiber; }
            private set
            {
                // Same 0/-1 normalization as XT; for example, 5 is stored as -1.
                int nValue = value == 0 ? 0 : -1;
                if (nValue != m_nFiber)
                {
                    m_nFiber = nValue;
                }
            }
        }
        public int HvOptical
        {
            get { return m_nHvOptical; }
            private set
            {
                // Same 0/-1 normalization as XT, applied both on Load and on CopyFromOptions.
                int nValue = value == 0 ? 0 : -1;
                if (nValue != m_nHvOptical)
                {
                    m_nHvOptical = nValue;
                }
            }
        }
    }
}
