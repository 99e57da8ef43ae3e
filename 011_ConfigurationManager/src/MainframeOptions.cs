/*
 * Holds a mainframe's type and slot layout as an XML-serializable option, with each public
 * property written as an element of the same name. The fields are protected, so derived types can
 * read and set them directly.
 */
using System.Xml.Serialization;

namespace ConfigurationManager
{
	public class MainframeOptions:ConfigurationOption
	{
		protected int m_nMainframeType;
		/// <summary>
		/// m_nNumSlots has no public property, so XmlSerializer neither writes nor reads it.
		/// </summary>
		protected int m_nNumSlots;
		protected int m_nMasterSlaveSlot;
		protected int m_nInterfaceSlot;
		protected int m_nFirstRecorderSlot;
		protected int m_nRecorderSlots;
		protected int m_nFirstSlot;

		/// <summary>
		/// Every setter stores its value unchecked, so slot numbers are not checked against each
		/// other or against a slot count.
		/// </summary>
		[XmlElement(ElementName = "MainframeType")]
		public int MainframeType
		{
			get { return m_nMainframeType; }
			set { m_nMainframeType = value; }
		}

		[XmlElement(ElementName = "MasterSlaveSlot")]
		public int MasterSlaveSlot
		{
			get { return m_nMasterSlaveSlot; }
			set { m_nMasterSlaveSlot = value; }
		}

		[XmlElement(ElementName = "InterfaceSlot")]
		public int InterfaceSlot
		{
			get { return m_nInterfaceSlot; }
			set { m_nInterfaceSlot = value; }
		}

		[XmlElement(ElementName = "FirstRecorderSlot")]
		public int FirstRecorderSlot
		{
			get { return m_nFirstRecorderSlot; }
			set { m_nFirstRecorderSlot = value; }
		}

		[XmlElement(ElementName = "FirstSlot")]
		public int FirstSlot
		{
			get { return m_nFirstSlot; }
			set { m_nFirstSlot = value; }
		}

		[XmlElement(ElementName = "RecorderSlots")]
		public int RecorderSlots
		{
			get { return m_nRecorderSlots; }
			set { m_nRecorderSlots = value; }
		}
	}
}
