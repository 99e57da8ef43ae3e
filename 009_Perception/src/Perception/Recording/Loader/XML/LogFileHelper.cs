/*
 * Reads a data-logging XML file whose root element is LogFile and whose child elements are logged
 * lines, each line holding one element per value. Every public method opens the file through
 * OpenDocumentReadOnly, which retries while the writer holds it, and then skips lines without
 * child elements. ReadAvailableNumericalLogFields finds the channel names and units.
 * ReadAllDoubleValuesFromXMLLog fills a line-by-channel matrix in the order of those names, and
 * the first-value readers take the first timestamp of the log. Date_and_Time is treated specially
 * throughout: its unit is always s and its values become seconds since the first logged timestamp.
 */
using Perception.Core.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;

namespace Perception.Recording.Loader.XML
{
    public class LogFileHelper
    {
        /// <summary>
        /// recerate a list of signal names as they are store in the log file
        /// also returns the units of the signals if in the log file - as not
        /// all perception signals are stored by default.
        /// the logfiling should be modified to follow the convention that the
        /// unit string is recorded after the signal name plus an underscore like 
        /// <signalame>_Unit=</signalame>
        /// </summary>
        public static bool ReadAvailableNumericalLogFields(string aFileName, out string[] aFieldNames, out string[] aUnits, out int NumberOfFields)
        {
            // Outputs are reset first, so every early return leaves null arrays and a zero count.
            NumberOfFields = 0;
            aFieldNames = null;
            aUnits = null;
            if (!File.Exists(aFileName))
                return false;

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                if (!OpenDocumentReadOnly(xmldoc, aFileName))
                    return false;
                XmlNode root = xmldoc.SelectSingleNode("LogFile");
                if (root == null)
                    return false;

                // Names and units are kept in two parallel lists, so index k of one always belongs
                // to index k of the other. The Contains checks keep each name once, in the order
                // it first appears.
                List<string> aFields = new List<string>();
                List<string> aUnit = new List<string>();
                // count lines that have data
                int nFields = 0;
                int nMaxNumberOfFieldsPerLine = 0;
                aFields.Clear();
                aUnit.Clear();
                foreach (XmlNode node in root.ChildNodes)
                {
                    // process only proper logging lines that start with a date
                    // remove junk lines or corrupted lines at this time
                    if (node.ChildNodes.Count != 0)
                    {
                        // nFields counts every line that has child elements, so NumberOfFields
                        // reports the number of data lines, not the number of channel names.
                        nFields++;
                        // A line is scanned only when it has more child elements than the names
                        // collected so far. For example, a line with Date_and_Time, A and A_Units
                        // yields 2 names. A later line with 3 children is scanned again because 3
                        // > 2, while one with 2 children is skipped.
                        if (node.ChildNodes.Count > nMaxNumberOfFieldsPerLine)
                        {
                            foreach (XmlNode xn in node.ChildNodes)
                            {
                                // Only elements ending in _Units create value channels. The
                                // channel name is the element name without that suffix, and the
                                // unit is the element's text, or empty when it has none. For
                                // example, Temp_Units with the text degC gives channel Temp in
                                // degC.
                                if (xn.Name.EndsWith("_Units"))
                                {
                                    string aName = xn.Name.Replace("_Units", "");
                                    if (!aFields.Contains(aName))
                                    {
                                        aFields.Add(aName);
                                        if (xn.FirstChild != null)
                                            aUnit.Add(xn.FirstChild.Value);
                                        else
                                            aUnit.Add("");
                                    }
                                }
                                else if (xn.Name == "Date_and_Time")
                                {
                                    // The timestamp element becomes a channel of its own with unit
                                    // s, because ReadAllDoubleValuesFromXMLLog turns its values
                                    // into seconds.
                                    string aName = xn.Name;
                                    if (!aFields.Contains(aName))
                                    {
                                        aFields.Add(xn.Name);
                                        aUnit.Add("s");
                                    }
                                }
                            }
                            nMaxNumberOfFieldsPerLine = aFields.Count;
                        }
                    }
                }
                // The arrays are sized from the final name count; the parallel lists guarantee
                // that aUnit has the same length.
                nMaxNumberOfFieldsPerLine = aFields.Count;
                aFieldNames = new string[nMaxNumberOfFieldsPerLine];
                aUnits = new string[nMaxNumberOfFieldsPerLine];
                for (int i = 0; i < nMaxNumberOfFieldsPerLine; i++)
                {
                    aFieldNames[i] = aFields[i];
                    aUnits[i] = aUnit[i];
                }
                NumberOfFields = nFields;
            }
            catch (Exception ex)
            {
                // Any load or parse failure is logged and turned into a false result instead of
                // propagating to the caller.
                DiagnosticsLogger.ReportException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the whole file into xmldoc through a read-only stream, trying up to nRetries times
        /// with a 100 ms pause after each failure. This lets a file that is briefly locked or half
        /// written still be read. With the default of 10, a persistent failure returns false after
        /// about one second.
        /// </summary>
        public static bool OpenDocumentReadOnly(XmlDocument xmldoc, string aFileName, int nRetries = 10)
        {
            //  open xml for reading, xmldoc.Load(aFileName) does not open the file in read only or shared mode
            // This must be done otherwise it cannot be opened by other applications
            for (int i = 0; i < nRetries; i++)
            {
                try
                {
                    // The using block closes the stream before returning, so the file is not held
                    // open between reads.
                    using (Stream myStream = new FileStream(aFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        xmldoc.Load(myStream);

                    }
                    return true;
                }
                catch
                {
                    // retry to read file
                }
                // Reached only after a failed attempt; the pause gives the writer time to finish
                // before the next try.
                Thread.Sleep(100);
            }
            return false;
        }
        /// <summary>
        /// reads all values of the given channels from a perception xml file from a given filename
        /// </summary>
        /// <param name="aFileName"></param>
        /// <param name="yHeaders"></param>
        /// <param name="oData"></param>
        /// <param name="aMaxVal"></param>
        /// <param name="aMinVal"></param>
        /// <returns></returns>
        public static bool ReadAllDoubleValuesFromXMLLog(string aFileName, List<YHeader> yHeaders, out double[,] oData, out double[] aMaxVal, out double[] aMinVal)
        {
            // The first timestamp found becomes time zero for the whole file, so every
            // Date_and_Time value is stored as seconds since that first one.
            DateTime aStartTime = DateTime.MinValue;
            bool bStartTimeRead = false;
            oData = null;
            // Maxima start at double.MinValue and minima at double.MaxValue, so the first real
            // value replaces both. A channel with no values at all keeps these extremes.
            aMaxVal = new double[yHeaders.Count];
            for (int i = 0; i < aMaxVal.Length; i++)
                aMaxVal[i] = double.MinValue;
            aMinVal = new double[yHeaders.Count];
            for (int i = 0; i < aMinVal.Length; i++)
                aMinVal[i] = double.MaxValue;

            if (!File.Exists(aFileName))
                return false;
            XmlDocument xmldoc = null;

            try
            {
                xmldoc = new XmlDocument();
                if (!LogFileHelper.OpenDocumentReadOnly(xmldoc, aFileName))
                    return false;
                XmlNode root = xmldoc.SelectSingleNode("LogFile");
                if (root == null)
                    return false;
                //  count lines that have data
                int nLines = 0;
                // A first pass counts lines with child elements so the matrix can be allocated
                // once. The second pass skips exactly the same lines, which keeps row i in range.
                foreach (var x in root.ChildNodes)
                {                       // process only proper logging lines that start with a date  
                    if (((XmlNode)x).ChildNodes.Count != 0) // remove junk lines or corrupted lines at this time
                        nLines++;
                }
                double[,] aData = new double[nLines, yHeaders.Count];
                // i starts at -1 and is incremented before use, which gives row 0 for the first
                // data line.
                int i = -1;
                foreach (XmlNode node in root.ChildNodes)
                {  // process only proper logging lines that start with a date  and end with <POINT PASS=/> 
                    // remove junk lines or corrupted lines at this time
                    if (node.ChildNodes.Count != 0)
                    {
                        i++;
                        for (int j = 0; j < yHeaders.Count; j++)
                        {
                            string aName = yHeaders[j].Name;
                            // Each cell starts as NaN, so a channel absent from a line stays NaN
                            // in that row and never affects the minimum or maximum.
                            aData[i, j] = double.NaN;
                            // Child elements are matched by name, so their order within a line
                            // does not matter; the first match with text fills the cell and ends
                            // the search.
                            foreach (XmlNode node1 in node.ChildNodes)
                            {
                                if (aName == node1.Name && node1.Name == "Date_and_Time")
                                {
                                    if (node1.ChildNodes.Count <= 0 || node1.FirstChild == null)
                                        continue;
                                    // Both timestamps are converted to UTC before subtracting, so
                                    // the local time zone does not shift the differences. For
                                    // example, a first timestamp of 10:00:00 and a later one of
                                    // 10:00:02.5 give 0 and 2.5 seconds.
                                    var aTimeValue = XmlConvert.ToDateTime(node1.FirstChild.Value, XmlDateTimeSerializationMode.Utc);
                                    if (!bStartTimeRead)
                                    {
                                        aStartTime = aTimeValue;
                                        bStartTimeRead = true;
                                    }
                                    double dTimeValue = (aTimeValue - aStartTime).TotalSeconds;
                                    if (dTimeValue > aMaxVal[j])
                                        aMaxVal[j] = dTimeValue;
                                    if (dTimeValue < aMinVal[j])
                                        aMinVal[j] = dTimeValue;
                                    aData[i, j] = dTimeValue;
                                    break;
                                }
                                else if (node1.Name.Equals(aName) && node1.ChildNodes.Count > 0 && node1.FirstChild != null)
                                {
                                    // XmlConvert parses with invariant rules, independent of the
                                    // current culture. Text that is not a number throws out of
                                    // this method, since it has no catch block.
                                    Double dValue = XmlConvert.ToDouble(node1.FirstChild.Value);
                                    if (dValue > aMaxVal[j])
                                        aMaxVal[j] = dValue;
                                    if (dValue < aMinVal[j])
                                        aMinVal[j] = dValue;
                                    aData[i, j] = dValue;
                                    break;
                                }
                            }
                        }
                    }
                }
                // oData is assigned only after the whole file has been read, so a caller never
                // receives a partly filled matrix.
                oData = aData;
                return true;
            }
            finally
            {
                if (xmldoc != null)
                    xmldoc = null;
            }
        }
        /// <summary>
        /// returns true if value could be read. datetime return is date and time of value 
        /// false for error or commentXmlfiles
        /// </summary>
        /// <param name="aFileName"></param>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static bool GetfirstDate_TimeValueFromXMLLog(string aFileName, out DateTime datetime)
        {
            string strDate_Time;
            if (GetfirstValueFromXMLLog(aFileName, "Date_and_Time", out strDate_Time))
            {
                // The text is converted to UTC; text that is not a valid XML date and time throws
                // rather than returning false.
                datetime = XmlConvert.ToDateTime(strDate_Time, XmlDateTimeSerializationMode.Utc);
                return true;
            }
            datetime = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// Returns the text of the first element named aVariableName that has text, scanning lines
        /// from the top. It returns false, with strValue left empty, when the file is absent,
        /// cannot be opened, has no LogFile root or has no such element.
        /// </summary>
        public static bool GetfirstValueFromXMLLog(string aFileName, string aVariableName, out string strValue)
        {
            strValue = string.Empty;
            if (!File.Exists(aFileName))
                return false;
            XmlDocument xmldoc = new XmlDocument();
            if (!LogFileHelper.OpenDocumentReadOnly(xmldoc, aFileName))
                return false;
            XmlNode root = xmldoc.SelectSingleNode("LogFile");
            if (root == null)
                return false;

            foreach (XmlNode node in root.ChildNodes)
            {   // process only proper logging lines that start with a date  
                // remove junk lines or corrupted lines at this time
                if (node.ChildNodes.Count != 0)
                {
                    foreach (XmlNode xn in node.ChildNodes)
                    {
                        if (xn.Name.Equals(aVariableName) && xn.ChildNodes.Count > 0 && xn.FirstChild != null)
                        {
                            strValue = xn.FirstChild.Value;
                            return true;
                        }
                    }
                }
            }
            return false;
        }


    }
}
