/*
 * Converts a real-time formula object to and from a text form for storage. SerializeFormula writes
 * an XML document with one RTFormula element holding one child element per property.
 * DeserializeFormula reads text back by trying three formats in turn: that same element layout, an
 * XmlFormatter-serialized object, and a bare "name=expression" line. SetFormulaByStorageText ties
 * both directions together: it serializes the existing formula, stops when the incoming text is
 * identical, and otherwise parses the text and copies the result into the existing object.
 */
namespace Perception.RTFormulaDatabase
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    using Perception.ILO;
    using Perception.ILO.Engine;
    using Perception.Serialization;
    using Perception.Win32;

    /// <summary>
    /// Has no instance state: every member is a constant or a static method.
    /// </summary>
    internal class RTFormulaParser
    {
        #region Parts

        /// <summary>
        /// Element names shared by SerializeFormula and DeserializeFormula_3th_Gen; changing one
        /// alters which stored texts can be read back.
        /// </summary>
        internal const string TAG_RTFORMULA = "RTFormula";
        internal const string TAG_NAME = "Name";
        internal const string TAG_DESCRIPTION = "Description";
        internal const string TAG_FORMULA = "Formula";
        internal const string TAG_UNITS = "Units";
        internal const string TAG_RESULT_TYPE = "ResultType";
        internal const string TAG_PRIMARYCOLOR = "PrimaryColor";
        internal const string TAG_PUBLISH = "PublishToFieldBus";
        internal const string TAG_STORAGE_ENABLED = "StorageEnabled";
        internal const string TAG_UPPERVALUE = "UpperValue";
        internal const string TAG_LOWERVALUE = "LowerValue";

        internal const string TAG_FIELDBUS_INDEX = "FieldBusIndex";

        /// <summary>
        /// Descendant-axis XPath prefix, so "//Name" matches the first Name element anywhere in the
        /// document, not only under the root.
        /// </summary>
        internal const string XPATH_PREFIX = "//";

        #endregion

        /// <summary>
        /// Returns an empty string for a null formula, otherwise the XML from SerializeFormula, or
        /// null if serialization throws.
        /// </summary>
        internal static string GetFormulaStorageText(RTFormula formula)
        {
            string strStorageText = string.Empty;
            if (formula == null) return strStorageText;

            return SerializeFormula(formula);
        }

        static private string SerializeFormula(RTFormula formula)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode rtFormulaTag = xmlDoc.CreateElement(TAG_RTFORMULA);
                xmlDoc.AppendChild(rtFormulaTag);

                XmlNode node = xmlDoc.CreateElement(TAG_NAME);
                node.InnerText = formula.Name;
                rtFormulaTag.AppendChild(node);

                node = xmlDoc.CreateElement(TAG_FORMULA);
                node.InnerText = formula.Expression;
                rtFormulaTag.AppendChild(node);

                node = xmlDoc.CreateElement(TAG_UNITS);
                node.InnerText = formula.Units;
                rtFormulaTag.AppendChild(node);

                node = xmlDoc.CreateElement(TAG_RESULT_TYPE);
                // The enum is stored as its integer value and cast back with the same numbering on
                // load, so renumbering the enum changes the meaning of stored text.
                node.InnerText = Convert.ToInt32(formula.ResultType).ToString();
                rtFormulaTag.AppendChild(node);

                node = xmlDoc.CreateElement(TAG_DESCRIPTION);
                node.InnerText = formula.Description;
                rtFormulaTag.AppendChild(node);


                node = xmlDoc.CreateElement(TAG_PRIMARYCOLOR);
                // Colour is stored as a signed ARGB integer, e.g. opaque red 0xFFFF0000 becomes
                // -65536, which Color.FromArgb restores.
                node.InnerText = XmlConvert.ToString(formula.PrimaryColor.ToArgb());
                rtFormulaTag.AppendChild(node);

                node = xmlDoc.CreateElement(TAG_PUBLISH);
                node.InnerText = XmlConvert.ToString(formula.PublishToFieldBus);
                rtFormulaTag.AppendChild(node);

                node = xmlDoc.CreateElement(TAG_FIELDBUS_INDEX);
                node.InnerText = XmlConvert.ToString(formula.FieldBusIndex);
                rtFormulaTag.AppendChild(node);

                node = xmlDoc.CreateElement(TAG_STORAGE_ENABLED);
                node.InnerText = XmlConvert.ToString(formula.StorageEnabled);
                rtFormulaTag.AppendChild(node);

                node = xmlDoc.CreateElement(TAG_UPPERVALUE);
                // XmlConvert writes culture-independent text, so decimals use '.' whatever the
                // machine locale; the reader uses XmlConvert as well.
                node.InnerText = XmlConvert.ToString(formula.UpperValue);
                rtFormulaTag.AppendChild(node);

                node = xmlDoc.CreateElement(TAG_LOWERVALUE);
                node.InnerText = XmlConvert.ToString(formula.LowerValue);
                rtFormulaTag.AppendChild(node);
                // OuterXml holds only the element markup, with no XML declaration.
                return xmlDoc.OuterXml;
            }
            catch(Exception ex)
            { percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex); return null; }
        }

        /// <summary>
        /// Tries the newest format first and falls back. Each parser returns null instead of
        /// throwing when the text is not in its format, so the first non-null result wins. Null or
        /// empty text gives null.
        /// </summary>
        private static RTFormula DeserializeFormula(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;

            RTFormula formula = null;
            try
            {
                formula = DeserializeFormula_3th_Gen(text);

                if (formula == null)
                    formula = DeserializeFormula_2nd_Gen(text);
                if (formula == null)
                    formula = DeserializeFormula_1th_Gen(text);

            }
            catch { }
            return formula;
        }

        private static RTFormula DeserializeFormula_1th_Gen(string text)
        {
            try
            {
                // Splits on every '=', so "Speed=a*b" gives Name "Speed" and Expression "a*b",
                // while "x=a==b" gives four tokens and is rejected.
                string[] tokens = text.Split('=');
                if (tokens.Length == 2)
                {
                    return new RTFormula(null, -1, "RTFormulas.", -1) { Name = tokens[0], Expression = tokens[1] };
                }
            }
            catch { }
            return null;
        }

        private static RTFormula DeserializeFormula_2nd_Gen(string text)
        {
            try
            {
                XmlFormatter f = new XmlFormatter();
                // The using disposes the memory stream after the cast; a failed deserialization or
                // a failed cast lands in the catch and returns null.
                using (Stream stream = ToStream(text))
                    return (RTFormula)f.Deserialize(stream);
            }
            catch { }
            return null;
        }

        private static RTFormula DeserializeFormula_3th_Gen(string text)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops LoadXml from fetching external DTDs or entities that the
                // text refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(text);
                XmlNode rtFormulaTag = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_RTFORMULA);
                // Text that parses as XML but has no RTFormula element returns null here, so the
                // 2nd-generation parser gets its turn.
                if (rtFormulaTag == null) return null;

                // Elements missing from the text leave the constructor's defaults in place, so
                // texts with fewer elements still load.
                RTFormula formula = new RTFormula(null, -1, "RTFormulas.", -1);

                XmlNode node = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_NAME);
                if (node != null) formula.Name = node.InnerText;

                node = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_FORMULA);
                if (node != null) formula.Expression = node.InnerText;

                node = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_UNITS);
                if (node != null) formula.Units = node.InnerText;

                node = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_RESULT_TYPE);
                // A non-numeric value throws, and the catch below drops the whole formula instead
                // of returning a partial one.
                if (node != null) formula.ResultType = (CtrlRTFormulaDBResultType)XmlConvert.ToInt32(node.InnerText);

                node = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_DESCRIPTION);
                if (node != null) formula.Description = node.InnerText;

                node = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_PRIMARYCOLOR);
                if (node != null) formula.PrimaryColor = Color.FromArgb(XmlConvert.ToInt32(node.InnerText));

                node = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_PUBLISH);
                if (node != null) formula.PublishToFieldBus = XmlConvert.ToBoolean(node.InnerText);

                node = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_FIELDBUS_INDEX);
                if (node != null) formula.FieldBusIndex = XmlConvert.ToInt32(node.InnerText);

                node = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_STORAGE_ENABLED);
                if (node != null) formula.StorageEnabled = XmlConvert.ToBoolean(node.InnerText);

                node = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_UPPERVALUE);
                if (node != null) formula.UpperValue = XmlConvert.ToDouble(node.InnerText);

                node = xmlDoc.SelectSingleNode(XPATH_PREFIX + TAG_LOWERVALUE);
                if (node != null) formula.LowerValue = XmlConvert.ToDouble(node.InnerText);
                return formula;
            }
            catch { }
            return null;
        }

        private static Stream ToStream(string xml)
        {
            MemoryStream ms = new MemoryStream();
            StreamWriter writer = new StreamWriter(ms, Encoding.Unicode);
            writer.Write(xml); writer.Flush();
            // The text is written as UTF-16 and the position is rewound to 0, so the formatter
            // reads from the first byte.
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// This function is used to update the formula.
        /// </summary>
        /// <param name="formula">Existing formula object that will be updated</param>
        /// <param name="textLine">Formula in text format.</param>
        internal static void SetFormulaByStorageText(RTFormula formula, string textLine)
        {
            if (formula == null) return;
            // Compares against freshly serialized text, so this early return only fires for text
            // in the 3rd-generation XML layout with identical element order and formatting.
            if (GetFormulaStorageText(formula) == textLine) return; // NO CHANGES FOUND.

            // Parses whichever of the three formats the line uses; the result is copied into the
            // existing object, whose reference stays the same.
            RTFormula updatedFormula = DeserializeFormula(textLine);
            formula.CopyFrom(updatedFormula);
        }
    }
}
