/*
 * Connects sdf files to the loader framework. CanLoadRecording scores a name by its extension, and
 * LoadRecording builds an sdfRecording, which also reads the other .sdf files in that folder.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using RecordingInterface;

namespace Perception.Recording.Loader.sdf
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class sdfRecordingLoader : DataRecordingLoader, IRecordingLoader
    {
        /// <summary>
        /// Returns 100 for a case-insensitive ".sdf" extension and 0 for any other extension or
        /// none.
        /// </summary>
        public override int CanLoadRecording(string Name)
        {
            String strExtension = Path.GetExtension(Name);
            if (String.IsNullOrEmpty(strExtension))
                return 0;
            if (String.Equals(strExtension, ".sdf", StringComparison.CurrentCultureIgnoreCase))
                return 100;
            return 0;
        }

        public override IRecording LoadRecording(string Name)
        {
            return new sdfRecording(Name);
        }

        public override string Description
        {
            get { return "sdf Recording files AMO"; }
        }

        public override string Extension
        {
            get { return "sdf"; }
        }
    }
}
