/*
 * Collects the title, start date and time, channel names and units of a log file before its data
 * is read. The constructor takes a first start time from the file creation time. ReadHeader
 * replaces it with the first logged timestamp when one exists. XMLReader reads the internal name
 * and unit arrays only after calling ReadHeader.
 */
using System;
using System.IO;
namespace Perception.Recording.Loader.XML
{
    public class XMLInfoReader
    {
        string XMLFilename;
        // values for XMLInfo class
        public string Title;
        public int Year;            // year of file creation
        public int nYearDay;
        public double dTimeOfDay;

        internal string[] aChannelNames;
        internal string[] aYUnits;
        public XMLInfoReader(string aXMLfilename)
        {
            XMLFilename = aXMLfilename;
            // set filecreation date time 
            DateTime datetime = File.GetCreationTime(XMLFilename);
            // xml timestamp is stored in UTC timezone, so convert file creation time to utc local time
            TimeSpan tsTimeZoneOffset = TimeZoneInfo.Local.GetUtcOffset(datetime);
            // The full offset in effect at the creation time, including daylight saving, is
            // subtracted. For example, an offset of +02:00 turns a creation time of 14:30 into 12:30.
            datetime = datetime - tsTimeZoneOffset;

            Year = datetime.Year;
            nYearDay = datetime.DayOfYear;
            // The time of day is in seconds since midnight, with millisecond resolution.
            dTimeOfDay = datetime.TimeOfDay.TotalMilliseconds / 1000;

        }
        public void ReadHeader()
        {
            int NumberOfFields = 0;
            // When the names cannot be read, the arrays stay null, Title stays null and the
            // creation time remains the start time.
            if (!LogFileHelper.ReadAvailableNumericalLogFields(XMLFilename, out aChannelNames, out aYUnits, out NumberOfFields))
                return;

            Title = Path.GetFileNameWithoutExtension(XMLFilename);

            // Get UTC time of first log entry if avaialble....
            DateTime datetime;
            if (LogFileHelper.GetfirstDate_TimeValueFromXMLLog(XMLFilename, out datetime))
            {
                Year = datetime.Year;
                nYearDay = datetime.DayOfYear;
                dTimeOfDay = datetime.TimeOfDay.TotalMilliseconds / 1000;
            }
        }
    }


}
