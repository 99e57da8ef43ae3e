/*
 * Holds the catalogue of selectable hardware options, read from an XML file by XmlSerializer, and
 * matches configured hardware against it. ConfigurationOptions.Load builds one object whose four
 * private lists are filled through the setters of their array properties.
 * MainframeOptionsFromMainframe looks entries up by mainframe type. RecorderOptionsFromRecorder
 * tries an exact field-by-field match and falls back to a scored best match. A best match is
 * copied, adjusted to the recorder's rate and memory, and appended to the recorder list of the
 * shared Program.m_ConfigOptions instance, so that catalogue grows while the program runs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace ConfigurationManager
{
    /// <summary>
    /// Common fields of one catalogue entry, each mapped to an XML child element; the backing
    /// fields start as empty strings, so an element missing from the file reads back as empty
    /// rather than null.
    /// </summary>
    [Serializable]
    public class ConfigurationOption
    {
        protected string m_strImage = string.Empty;
        protected string m_strPartNumber = string.Empty;
        protected string m_strModel = string.Empty;
        protected string m_strDescription = string.Empty;
        [XmlElement(ElementName = "PartNumber")]
        public string PartNumber
        {
            get { return m_strPartNumber; }
            set { m_strPartNumber = value; }
        }
        [XmlElement(ElementName = "Image")]
        public string ImageName
        {
            get { return m_strImage; }
            set { m_strImage = value; }
        }
        [XmlElement(ElementName = "Model")]
        public string Model
        {
            get { return m_strModel; }
            set { m_strModel = value; }
        }
        [XmlElement(ElementName = "Description")]
        public string Description
        {
            get { return m_strDescription; }
            set { m_strDescription = value; }
        }
        /// <summary>
        /// Text conversion yields only the part number, so that is what appears wherever the entry
        /// is turned into a string.
        /// </summary>
        public override string ToString()
        {
            return PartNumber;
        }
    }

    /// <summary>
    /// Root object of the options file. Each list is private and reached only through an array
    /// property: getters return a fresh array, so changes to that array never reach the list, and
    /// setters replace the list wholesale.
    /// </summary>
    public class ConfigurationOptions
    {
        private List<RecorderOptions> m_RecorderOptions = new List<RecorderOptions>();
        private List<MainframeOptions> m_MainframeOptions = new List<MainframeOptions>();
        private List<InterfaceOptions> m_InterfaceOptions = new List<InterfaceOptions>();
        private List<InterfaceOptions> m_InterfaceOptions2 = new List<InterfaceOptions>();

        [XmlArray(ElementName = "Modules")]
        [XmlArrayItem(typeof(RecorderOptions), ElementName = "Module")]
        public RecorderOptions[] Recorders
        {
            get { return m_RecorderOptions.ToArray(); }
            // XmlSerializer assigns the whole deserialized array here; a null value leaves an
            // empty list instead of a null one, so the lookups below can always enumerate it.
            set
            {
                m_RecorderOptions = new List<RecorderOptions>();
                if (value == null)
                    return;
                foreach (RecorderOptions option in value)
                {
                    m_RecorderOptions.Add(option);
                }
            }
        }

        [XmlArray(ElementName = "Mainframes")]
        [XmlArrayItem(typeof(MainframeOptions), ElementName = "Mainframe")]
        public MainframeOptions[] Mainframes
        {
            get { return m_MainframeOptions.ToArray(); }
            set
            {
                m_MainframeOptions = new List<MainframeOptions>();
                if (value == null)
                    return;
                foreach (MainframeOptions option in value)
                {
                    m_MainframeOptions.Add(option);
                }
            }
        }

        [XmlArray(ElementName = "InterfaceOptions")]
        [XmlArrayItem(typeof(InterfaceOptions), ElementName = "InterfaceOption")]
        public InterfaceOptions[] InterfaceOptions
        {
            get { return m_InterfaceOptions.ToArray(); }
            set
            {
                m_InterfaceOptions = new List<InterfaceOptions>();
                if (value == null)
                    return;
                foreach (InterfaceOptions option in value)
                {
                    m_InterfaceOptions.Add(option);
                }
            }
        }

        [XmlArray(ElementName = "InterfaceOptions2")]
        [XmlArrayItem(typeof(InterfaceOptions), ElementName = "InterfaceOption2")]
        public InterfaceOptions[] InterfaceOptions2
        {
            get { return m_InterfaceOptions2.ToArray(); }
            set
            {
                m_InterfaceOptions2 = new List<InterfaceOptions>();
                if (value == null)
                    return;
                foreach (InterfaceOptions option in value)
                {
                    m_InterfaceOptions2.Add(option);
                }
            }
        }

        /// <summary>
        /// Deserializes the whole file in one call. Any failure, such as a missing file or
        /// malformed XML, is handed to PERC_ASSERT_FAILURE_EXCEPTION and null is returned, which
        /// Program.RealMain treats as a reason to exit.
        /// </summary>
        internal static ConfigurationOptions Load(string strFilename)
        {
            ConfigurationOptions configOptions = null;
            FileStream fileStream = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ConfigurationOptions));
                fileStream = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
                serializer.UnknownElement += new XmlElementEventHandler(ser_UnknownElement);

                configOptions = serializer.Deserialize(fileStream) as ConfigurationOptions;
                fileStream.Dispose();
                
            }
            catch (Exception ex)
            {
                Perception.Win32.percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
            }
            finally
            {
                // Close runs whether or not deserialization threw; on success it follows the
                // earlier Dispose, and closing a stream already released does nothing further.
                if (fileStream != null)
                    fileStream.Close();
            }
            return configOptions;
        }

        /// <summary>
        /// Elements the serializer does not recognise raise this event; with an empty body they are
        /// skipped and loading carries on.
        /// </summary>
        private static void ser_UnknownElement(object sender, XmlElementEventArgs e)
        {
                
        }
        /// <summary>
        /// Returns the first entry, in file order, whose MainframeType equals the mainframe's, or
        /// null when none does.
        /// </summary>
        internal MainframeOptions MainframeOptionsFromMainframe(Mainframe mainframe)
        {
            foreach (MainframeOptions option in m_MainframeOptions)
            {
                if (mainframe.MainframeType == option.MainframeType)
                    return option;
            }
            
            return null;
        }
        /// <summary>
        /// Exact pass: an entry matches when every listed field is equal, with the channel count
        /// allowed to equal either ChannelCount or ChannelCountAlternative. The first such entry in
        /// list order is returned as it is; only when none matches is the scored search run.
        /// </summary>
        internal RecorderOptions RecorderOptionsFromRecorder(Recorder recorder)
        {
            // First pass, simplest match, match everything.
            foreach (RecorderOptions option in m_RecorderOptions)
            {
                if (recorder.AmplifierType == option.AmplifierType)
                {
                    if (recorder.ChannelCount == option.ChannelCount || recorder.ChannelCount == option.ChannelCountAlternative)
                    {
                        if (recorder.Fiber == option.Fiber
                            && recorder.HvOptical == option.HvOptical
                            && recorder.Isolation == option.Isolation
                            && recorder.MaxSampleRate == option.MaxSampleRate
                            && recorder.MemoryLength == option.MemoryLength
                            && recorder.NumSlots == option.NumSlots
                            && recorder.RecorderType == option.RecorderType
                            && recorder.XT == option.XT)
                        {
                            return option;
                        }
                    }
                }
            }
            // If we don't have a match, find the best match.

            return RecorderOptionsFromRecorder_BestMatch(recorder);
        }

        /// <summary>
        /// Scored search over entries that agree on type, channel count, XT, amplifier, slot count,
        /// isolation, fiber and HvOptical. Sample rate adds 2 and memory length adds 1, so rate
        /// only scores 2, memory only 1, both 3, neither 0. Because the starting score is -1 and
        /// the comparison is strict, any structural match is accepted and, among equal scores, the
        /// earliest entry wins. Returns null when no entry agrees structurally.
        /// </summary>
        protected internal RecorderOptions RecorderOptionsFromRecorder_BestMatch(Recorder recorder)
        {
            #region Check for a match that has the proper elements, but not all of them.
            RecorderOptions bestOption = null;
            int nBestMatch = -1;
            foreach (RecorderOptions option in m_RecorderOptions)
            {
                if (recorder.RecorderType == option.RecorderType)
                {
                    if (recorder.ChannelCount == option.ChannelCount || recorder.ChannelCount == option.ChannelCountAlternative)
                    {
                        if (recorder.XT == option.XT
                            && recorder.AmplifierType == option.AmplifierType
                            && recorder.NumSlots == option.NumSlots
                            && recorder.Isolation == option.Isolation
                            && recorder.Fiber == option.Fiber
                            && recorder.HvOptical == option.HvOptical)
                        {
                            // Check it for rate and memory.
                            int nCurrentMatch = 0;

                            if (recorder.MaxSampleRate == option.MaxSampleRate)
                            {
                                nCurrentMatch = nCurrentMatch + 2;
                            }
                            // Giving memory a value of 1, to make sure if both are set
                            // to match, we select the configuration for memory, not rate.
                            if (recorder.MemoryLength == option.MemoryLength)
                            {
                                nCurrentMatch = nCurrentMatch + 1;
                            }
                            // This one had the best match so far. Save it.
                            if (nCurrentMatch > nBestMatch)
                            {
                                nBestMatch = nCurrentMatch;
                                // The winner is a copy given the recorder's own rate and memory,
                                // so the catalogue entry itself is left unchanged and the copy
                                // satisfies the exact pass for this recorder.
                                bestOption = new RecorderOptions(option);
                                bestOption.MaxSampleRate = recorder.MaxSampleRate;
                                bestOption.MemoryLength = recorder.MemoryLength;
                                
                                // Check the Var/New status.
                                if (recorder.MemoryLength < option.MemoryLength)
                                {
                                    bestOption.Version = BOARD_VERSION.Legacy;
                                }
                                else if(recorder.MemoryLength > option.MemoryLength)
                                {
                                    bestOption.Version = BOARD_VERSION.New;
                                }
                            }
                        }
                    }
                }

            }
            if (bestOption != null)
            {
                // The copy is added only after the loop has ended, since adding while enumerating
                // the same list would throw when this object is Program.m_ConfigOptions. Once
                // added there, a later call for an identical recorder is answered by the exact
                // pass.
                Program.m_ConfigOptions.m_RecorderOptions.Add(bestOption);
            }
            #endregion
            return bestOption;

        }

    }
}
