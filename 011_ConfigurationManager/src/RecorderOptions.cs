/*
 * Describes one selectable recorder module as a plain data object whose properties map to
 * XmlSerializer elements under a "Module" root. A Recorder takes its shared settings from it
 * through CopyFromOptions. The setters store values as given, with no checks, and ToString labels
 * the part number by board version.
 */
using System.Xml.Serialization;
using ConfigurationManager.Properties;

namespace ConfigurationManager {
    /// <summary>
    /// XmlSerializer uses "Module" as the root element name when this type is serialized or
    /// deserialized on its own.
    /// </summary>
    [XmlRoot("Module")]
    public class RecorderOptions {
        private int m_nRecorderType = 0;
        private int m_nChannelCount = 0;
        private int m_nXT = 0;
        private int m_nAmplifierType = 0;
        private int m_nNumSlots = 0;
        private int m_nFiber = 0;
        private int m_nHvOptical = 0;
        private int m_nIsolation = 0;
        private int m_nMaxSamplerate = 0;
        private int m_nMemoryLength = 0;
        private int m_nChannelCountAlternative = 0;
        private string m_strImage = string.Empty;
        private string m_strPartNumber = string.Empty;
        private string m_strModel = string.Empty;
        private string m_strDescription = string.Empty;
        /// <summary>
        /// Defaults to Known, which ToString shows as the bare part number.
        /// </summary>
        private BOARD_VERSION m_Version = BOARD_VERSION.Known;

        public RecorderOptions() {
        }

        /// <summary>
        /// Copy constructor that copies every field, including ChannelCountAlternative, Version and
        /// the text fields that Recorder does not use.
        /// </summary>
        public RecorderOptions(RecorderOptions options) {
            m_strImage = options.ImageName;
            m_strPartNumber = options.PartNumber;
            m_strModel = options.Model;
            m_strDescription = options.Description;
            m_nRecorderType = options.RecorderType;
            m_nChannelCount = options.ChannelCount;
            m_nChannelCountAlternative = options.ChannelCountAlternative;
            m_nXT = options.XT;
            m_nAmplifierType = options.AmplifierType;
            m_nNumSlots = options.NumSlots;
            m_nFiber = options.Fiber;
            m_nHvOptical = options.HvOptical;
            m_nIsolation = options.Isolation;
            m_nMaxSamplerate = options.MaxSampleRate;
            m_nMemoryLength = options.MemoryLength;
            m_Version = options.Version;
        }

        /// <summary>
        /// Element names of the settings Recorder also has match the tag names Recorder's Load and
        /// Save use, such as "RecorderType".
        /// </summary>
        [XmlElement(ElementName = "PartNumber")]
        public string PartNumber {
            get { return m_strPartNumber; }
            set { m_strPartNumber = value; }
        }

        /// <summary>
        /// ImageName, Model and Description are carried only by the options object; Recorder never
        /// reads them.
        /// </summary>
        [XmlElement(ElementName = "Image")]
        public string ImageName {
            get { return m_strImage; }
            set { m_strImage = value; }
        }

        [XmlElement(ElementName = "Model")]
        public string Model {
            get { return m_strModel; }
            set { m_strModel = value; }
        }

        [XmlElement(ElementName = "Description")]
        public string Description {
            get { return m_strDescription; }
            set { m_strDescription = value; }
        }

        [XmlElement(ElementName = "RecorderType")]
        public int RecorderType {
            get { return m_nRecorderType; }
            set { m_nRecorderType = value; }
        }

        [XmlElement(ElementName = "ChannelCount")]
        public int ChannelCount {
            get { return m_nChannelCount; }
            set { m_nChannelCount = value; }
        }
        /// <summary>
        /// Carried here and by the copy constructor, but CopyFromOptions does not pass it on to
        /// Recorder.
        /// </summary>
        [XmlElement(ElementName = "ChannelCountAlternative")]
        public int ChannelCountAlternative
        {
            get { return m_nChannelCountAlternative; }
            set { m_nChannelCountAlternative = value; }
        }


        [XmlElement(ElementName = "XT")]
        public int XT {
            get { return m_nXT; }
            set { m_nXT = value; }
        }

        [XmlElement(ElementName = "AmplifierType")]
        public int AmplifierType {
            get { return m_nAmplifierType; }
            set { m_nAmplifierType = value; }
        }

        [XmlElement(ElementName = "MaxSampleRate")]
        public int MaxSampleRate {
            get { return m_nMaxSamplerate; }
            set { m_nMaxSamplerate = value; }
        }

        [XmlElement(ElementName = "NumSlots")]
        public int NumSlots {
            get { return m_nNumSlots; }
            set { m_nNumSlots = value; }
        }

        [XmlElement(ElementName = "MemoryLength")]
        public int MemoryLength {
            get { return m_nMemoryLength; }
            set { m_nMemoryLength = value; }
        }

        /// <summary>
        /// Any int is kept here, whereas Recorder turns a non-zero Isolation, Fiber, HvOptical or
        /// XT into -1 when it copies them.
        /// </summary>
        [XmlElement(ElementName = "Isolation")]
        public int Isolation {
            get { return m_nIsolation; }
            set { m_nIsolation = value; }
        }

        [XmlElement(ElementName = "Fiber")]
        public int Fiber {
            get { return m_nFiber; }
            set { m_nFiber = value; }
        }

        [XmlElement(ElementName = "HvOptical")]
        public int HvOptical {
            get { return m_nHvOptical; }
            set { m_nHvOptical = value; }
        }

        [XmlElement(ElementName = "Version")]
        public BOARD_VERSION Version {
            get { return m_Version; }
            set { m_Version = value; }
        }

        /// <summary>
        /// For Legacy, this returns the part number, a space and the IDS_LEGACY resource text. New
        /// gets IDS_NEW in the same way. Any other version, including Known, returns the part
        /// number alone.
        /// </summary>
        public override string ToString() {
            switch (m_Version) {
            case BOARD_VERSION.Legacy:
                return PartNumber + " " + Resources.IDS_LEGACY;
            case BOARD_VERSION.New:
                return PartNumber + " " + Resources.IDS_NEW;
            default:
                return PartNumber;
            }
        }
    }
}
