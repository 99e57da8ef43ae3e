/*
 * Builds and reads small XML strings that describe a mainframe connection. GetConnectionXML writes
 * device fields under a ConnectArguments root, and the Get...FromXML methods read single values
 * back by element name, so the name constants tie the writer and the readers together. Every
 * reader finds its element by an XPath search at any depth and yields an empty string when the
 * element is absent or parsing fails. Exceptions are reported through
 * percLib32.PERC_ASSERT_FAILURE_EXCEPTION, and only the returned value reaches the caller.
 */
#region ********************* Type Definitions *********************
using System;
using Perception.CommonApi.APIWrapper.Interfaces;
using System.Xml;
using Perception.Win32;

#endregion ********************* Type Definitions *********************
namespace Perception.Driver.CommonApi.Helpers
{
    class XMLHelper
    {
        #region ********************* Constants *********************

        /// <summary>
        /// Prefixed to an element name, "//" makes SelectSingleNode search at any depth, so
        /// "//Address" matches the first Address element in document order even when it is nested.
        /// </summary>
        private const string m_strXPathPrefix = @"//";
        private const string m_strMainframeType = @"MainframeType";
        private const string m_strAddress = @"Address";
        private const string m_strSubnet = @"SubNet";
        private const string m_strDriverID = @"DriverID";
        private const string m_strUUID = @"UUID";
        private const string m_strPort = @"Port";
        private const string m_strNetName = @"NetworkName";
        private const string m_strIsSimulated = @"IsSimulated";
        private const string m_strRecorder = @"Recorder";
        private const string m_strChannel = @"Channel";
        private const string m_strRecorderIndex = @"RecorderIndex";
        private const string m_strChannelIndex = @"ChannelIndex";
        private const string m_strRecorderConfig = @"RecorderConfig";
        private const string m_strChannelIsolation = @"IsolationType";

        #endregion ********************* Constants *********************
        #region ********************* Member Functions *********************

        #region ********************* Internal Functions *********************

        /// <summary>
        /// Children go under a single root in a fixed order (MainframeType, Address, Port, SubNet,
        /// DriverID, UUID, NetworkName), and OuterXml carries no XML declaration because none is
        /// added.
        /// </summary>
        internal static string GetConnectionXML(IDevice device, string DriverID)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode nodeDocumentElement = xmlDoc.CreateElement(@"ConnectArguments");
            xmlDoc.AppendChild(nodeDocumentElement);
            AddElement(xmlDoc, nodeDocumentElement, XMLHelper.m_strMainframeType, device.ModuleType);
            AddElement(xmlDoc, nodeDocumentElement, XMLHelper.m_strAddress, device.IpAddress);
            AddElement(xmlDoc, nodeDocumentElement, XMLHelper.m_strPort, device.Port.ToString());
            AddElement(xmlDoc, nodeDocumentElement, XMLHelper.m_strSubnet, device.SubNetMask);
            AddElement(xmlDoc, nodeDocumentElement, XMLHelper.m_strDriverID, DriverID);
            AddElement(xmlDoc, nodeDocumentElement, XMLHelper.m_strUUID, device.UUID);
            AddElement(xmlDoc, nodeDocumentElement, XMLHelper.m_strNetName, device.Name);

            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Only a quick shape test: "  &lt;x" passes and "abc" fails, but malformed text that
        /// happens to start with '&lt;' still reaches LoadXml.
        /// </summary>
        static bool IsXml(string XML)
        {
            if (!string.IsNullOrEmpty(XML) && XML.Trim().StartsWith(@"<"))
            {
                return true;
            }

            return false;
        }

        internal static string GetMainframeNameFromXML(string XML)
        {

            // Plain non-XML input returns empty here before any parsing, so it never triggers the
            // assert that a LoadXml failure below would raise.
            if (!IsXml(XML))
            {
                return string.Empty;
            }

            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                xmlDoc.LoadXml(XML);

                XmlNode networkNameNode = xmlDoc.SelectSingleNode(m_strXPathPrefix + m_strNetName);

                if (networkNameNode != null)
                {
                    return networkNameNode.InnerText;
                }

            }
            catch (System.Exception ex)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
            }


            return string.Empty;
        }

        /// <summary>
        /// Both out values are set to empty first so they are defined on every return path. The
        /// result is true whenever parsing succeeds, even if Address or UUID is missing and comes
        /// back empty. Malformed text raises XmlException and returns false without a report, while
        /// other exceptions are reported.
        /// </summary>
        internal static bool GetAddressFromXML(string XML, out string Address, out string UUID)
        {
            Address = string.Empty;
            UUID = string.Empty;

            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                xmlDoc.LoadXml(XML);
                Address = GetNodeInnerText(xmlDoc, m_strAddress);
                UUID = GetNodeInnerText(xmlDoc, m_strUUID);
                return true;
            }
            catch (XmlException)
            {

            }
            catch (System.Exception ex)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
            }

            return false;

        }

        /// <summary>
        /// There is no IsXml pre-check here, so any parse failure, XmlException included, goes
        /// through the assert before the empty result.
        /// </summary>
        internal static string GetMainframeTypeFromXML(string XML)
        {
            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                xmlDoc.LoadXml(XML);

                return GetNodeInnerText(xmlDoc, m_strMainframeType);
            }
            catch (System.Exception ex)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
            }

            return string.Empty;
        }

        #endregion ********************* Internal Functions *********************



        /// <summary>
        /// A missing element and an empty one both yield an empty string, so callers cannot tell
        /// them apart. InnerText joins the text of every descendant of the matched node.
        /// </summary>
        private static string GetNodeInnerText(XmlDocument xmlDoc, string nodeName)
        {
            string str = string.Empty;

            XmlNode MainframeTypeNode = xmlDoc.SelectSingleNode(m_strXPathPrefix + nodeName);

            if (MainframeTypeNode != null)
            {
                str = MainframeTypeNode.InnerText;
            }
            return str;
        }


        private static void AddElement(XmlDocument xmlDoc, XmlNode nodeDocumentElement, string strElementName, string strElementValue)
        {
            XmlNode newElem = xmlDoc.CreateElement(strElementName);
            // Setting InnerText stores the value as text, so characters such as '<' or '&' are
            // escaped in the output instead of being read as markup.
            newElem.InnerText = strElementValue;
            nodeDocumentElement.AppendChild(newElem);
        }

        #endregion ********************* Member Functions *********************
    }
}
