using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace Perception.Serialization
{
	/// <summary>
	/// Reads an ISerializable object written as XML: the root element's "type" attribute names the
	/// class, each child element is one value (its "type" attribute names the value's type, its text
	/// the value in the invariant culture).
	/// </summary>
	public class XmlFormatter
	{
		public object Deserialize(Stream stream)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.Load(stream);
			XmlElement root = document.DocumentElement;
			Type type = Type.GetType(root.GetAttribute("type"), true);
			SerializationInfo info = new SerializationInfo(type, new FormatterConverter());
			foreach (XmlNode node in root.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element == null)
					continue;
				Type valueType = Type.GetType(element.GetAttribute("type"), false) ?? typeof(string);
				info.AddValue(element.Name, ReadValue(element.InnerText, valueType), valueType);
			}
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
				new[] { typeof(SerializationInfo), typeof(StreamingContext) }, null);
			if (constructor == null)
				throw new SerializationException(string.Format("{0} has no deserialization constructor.", type));
			return constructor.Invoke(new object[] { info, new StreamingContext(StreamingContextStates.Persistence) });
		}

		private static object ReadValue(string text, Type type)
		{
			if (type == typeof(System.Drawing.Color))
				return System.Drawing.Color.FromArgb(XmlConvert.ToInt32(text));
			if (type.IsEnum)
				return Enum.Parse(type, text);
			return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
