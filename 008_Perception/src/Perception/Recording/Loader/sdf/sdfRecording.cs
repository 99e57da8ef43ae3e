/*
 * Builds a recording from every .sdf file in the folder of the opened file. The constructor opens
 * and parses each file. It then sorts the readers so that files with equal sample step and length
 * and nearly equal start sit together. Each file gets its own recorder, with colors cycling
 * through a fixed table. The first reader after sorting supplies the recording's UTC start time
 * and comment.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using Perception.Recording.Loader.Base;
using RecordingInterface;
using System;

namespace Perception.Recording.Loader.sdf
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class sdfRecording : DataRecording
    {
        // Properties
        public override string Title
        {
            get
            {
                // The title is the name of the folder holding the file, with any extension-like
                // suffix removed by GetFileNameWithoutExtension.
                string directoryName = Path.GetDirectoryName(this.Filename);
                return Path.GetFileNameWithoutExtension(directoryName);
            }
        }

        // Fields

        static private Color[,] m_Colors = new Color[,] { {Color.Red, Color.DarkRed}, {Color.Yellow, Color.Olive },
                                                           {Color.Green, Color.DarkGreen }, {Color.Cyan, Color.DarkCyan },
                                                           {Color.Orange, Color.DarkOrange },{Color.Magenta, Color.DarkMagenta },
                                                           {Color.LightBlue, Color.Blue }, {Color.Purple, Color.DarkBlue }, 
                                                           {Color.Salmon, Color.DarkRed } };

        /// <summary>
        /// Orders by XStep, then by Length, then by X0 using the tolerance in X0Compare.
        /// </summary>
        private static int CompareReadersByXStep(sdfReader a, sdfReader b)
        {
            if (a == null)
                return -1;

            if (b == null)
                return -1;

            int onCompareResult = a.xHeader.XStep.CompareTo(b.xHeader.XStep);
            if (onCompareResult == 0)
                onCompareResult = a.xHeader.Length.CompareTo(b.xHeader.Length);

            if (onCompareResult == 0)
                onCompareResult = X0Compare(a.xHeader.X0, b.xHeader.X0, a.xHeader.XStep);

            return onCompareResult;
        }

        /// <summary>
        /// Starts closer than a third of a step count as equal: with XStep 0.001, starts 0.0002
        /// apart compare as 0, while starts 0.0005 apart compare by value.
        /// </summary>
        private static int X0Compare(double X1, double X2,double XStep )
        {
            if (X1 == X2)
                return 0;

            if (Math.Abs(X1 - X2) < 0.333 * XStep)
                return 0 ;
            return X1.CompareTo(X2);
        }

        public sdfRecording(string strFile)
            : base(strFile)
        {
            // A missing file leaves the recording without any group.
            if (!File.Exists(Filename))
                return;

            // The list includes the opened file itself along with the other .sdf files next to it.
            var strSdfFiles = Directory.GetFiles(Path.GetDirectoryName(this.Filename), "*.sdf");
            var aReaders = new System.Collections.Generic.List<sdfReader>(strSdfFiles.Length);
            var aStreams = new System.Collections.Generic.List<Stream>(strSdfFiles.Length);
            try
            {
                foreach (String s in strSdfFiles)
                {
                    FileStream aStream = File.OpenRead(s);
                    aStreams.Add(aStream);
                    sdfReader aReader = new sdfReader(s, aStream);
                    aReaders.Add(aReader);
                }
            }
            catch
            {
                // If any file fails to open or parse, every stream opened so far is disposed
                // before the exception is rethrown.
                foreach (Stream aOpenStream in aStreams)
                    aOpenStream.Dispose();
                throw;
            }
            if (aReaders.Count > 0)
            {
                DataGroup group = AddGroup("sdf_Data");
                sdfRecorder aRecorder = null;

                // Sorting comes before colors and the first-reader time are assigned, so both
                // follow the sorted order.
                aReaders.Sort(CompareReadersByXStep);

                Boolean bFirst = true;
                for (int nIndex =0; nIndex < aReaders.Count; nIndex++)
                {
                    sdfReader aReader = aReaders[nIndex];
                    String strName = aReader.sdfhdr.ChannelName;
                    // Nine color pairs are cycled, so index 9 uses the first pair again.
                    Color aPrimaryColor = m_Colors[nIndex % m_Colors.GetLength(0), 0];
                    Color aSecondaryColor = m_Colors[nIndex % m_Colors.GetLength(0), 1];

                    // Each file gets its own recorder, named after its channel name and holding
                    // only that reader.
                    aRecorder = new sdfRecorder(strName, group, aPrimaryColor, aSecondaryColor);
                    group.AddRecorder(aRecorder);
                    if (bFirst)
                    {
                        base.SetUTCTime(aReader.xHeader.RecordingYear, aReader.xHeader.RecordingDayOfYear, aReader.xHeader.TimeOfDay);
                        this.Comment = aReader.xHeader.RecordingComment;
                        bFirst = false;
                    }
                    aRecorder.AddReader(aReader);
                }
            }
        }
    }
}
