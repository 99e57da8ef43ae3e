/*
 * Holds four integer interface settings as an XML-serializable option, each written as its own
 * element named after the property.
 */
using System.Xml.Serialization;

namespace ConfigurationManager
{
	public class InterfaceOptions:ConfigurationOption
	{
		private int m_nIRIG;
		private int m_nGPS;
		private int m_nSCSI;
		private int m_nMasterSlave;

		/// <summary>
		/// Setters store values with no range check, and unset values serialize as 0.
		/// </summary>
		[XmlElement(ElementName = "IRIG")]
		public int IRIG
		{
			get { return m_nIRIG; }
			set { m_nIRIG = value; }
		}
		[XmlElement(ElementName = "GPS")]
		public int GPS
		{
			get { return m_nGPS; }
			set { m_nGPS = value; }
		}
		[XmlElement(ElementName = "SCSI")]
		public int SCSI
		{
			get { return m_nSCSI; }
			set { m_nSCSI = value; }
		}
		[XmlElement(ElementName = "MasterSlave")]
		public int MasterSlave
		{
			get { return m_nMasterSlave; }
			set { m_nMasterSlave = value; }
		}
	}
}
