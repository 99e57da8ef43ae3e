/*
 * Lets the application recognise and open log files. CanLoadRecording accepts a name only when it
 * has an .xml extension, in any letter case, and the LogFile root tag appears on one of the first
 * two lines. LoadRecording then builds an XMLRecording from that name.
 */
using RecordingInterface;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;

namespace Perception.Recording.Loader.XML
{
    [ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class XMLRecordingLoader : DataRecordingLoader, IRecordingLoader
    {
        public override int CanLoadRecording(string Name)
        {
            string ext = Path.GetExtension(Name);
            if (string.IsNullOrEmpty(ext))
                return 0;

            // The extension test runs first, so files without .xml are never opened; 50 accepts
            // the file and 0 declines it.
            if (string.Equals(ext, ".xml", StringComparison.CurrentCultureIgnoreCase) && IsPerceptionXMLFile(Name))
                return 50;

            return 0;
        }

        bool IsPerceptionXMLFile(string Name)
        {
            if (!File.Exists(Name))
                return false;

            using (var sr = new StreamReader(Name))
            {
                String line = sr.ReadLine();

                if (line != null && line.Contains("<LogFile>"))
                    return true;
                // the first line is a now a xml specifier, so the former check needs to be updated
                line = sr.ReadLine();
                // A second line is checked because an XML declaration may take the first; a root
                // tag on the third line or later is not found.
                if (line != null && line.Contains("<LogFile>"))
                    return true;

                return false;
            }
        }

        public override string Description
        {
            get { return "XML Recording files"; }
        }

        public override string Extension
        {
            get { return "XML"; }
        }

        public override RecordingInterface.IRecording LoadRecording(string Name)
        {
            return new XMLRecording(Name);
        }
    }

}
