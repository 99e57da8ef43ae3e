/*
 * Turns a log file into an X header, one Y header per channel and a line-by-channel matrix of
 * doubles. The X axis is the line number, with X0 at 0 and XStep at 1, while timestamps are a
 * separate channel in seconds. The constructor reads names and units, builds the headers and loads
 * the matrix once. ReadData loads only when nothing is held, and ReadDataAgain rereads the file
 * and marks channels whose values changed or grew. Waveform copies a slice of one column, and each
 * read refreshes every header's extremes and the sample count.
 */
using System;
using System.Collections.Generic;

namespace Perception.Recording.Loader.XML
{
    public struct XHeader
    {
        public string Name;
        public int ChannelCount;
        public double X0;
        public double XStep;
        public string RecordingComment;
        // data specific values
        public int SampleCount;     // number of samples int the xml file
        public int Year;            // year of file creation
        public int nYearDay;
        public double dTimeOfDay;
    }
    public struct YHeader
    {
        public string Name;
        public string YUnits;
        public double StartTime;
        /// <summary>
        /// Maximum and Minimum are rewritten after each read by setYHeadersMaxMin, and XMLChannel
        /// uses them for its display range.
        /// </summary>
        public double Maximum;
        public double Minimum;
    }
    public class XMLReader
    {
        XMLInfoReader m_XMLInfo;
        XHeader m_XHeader;
        List<YHeader> m_YHeaders;
        string m_Filename;
        internal XHeader XHeader { get { return m_XHeader; } }
        internal List<YHeader> YHeaders { get { return m_YHeaders; } }

        /// <summary>
        /// Holds the double[,] matrix from the last successful read, with rows as lines and columns
        /// as YHeaders in order. It is null until a read succeeds.
        /// </summary>
        object m_oData;

        public XMLReader(string XMLFileName)
        {
            m_Filename = XMLFileName;
            // read the header
            m_XMLInfo = new XMLInfoReader(XMLFileName);
            if (m_XMLInfo == null)
                return;
            // Read log file channel names and store file creation date and time 
            m_XMLInfo.ReadHeader();
            // ------------------fill m_xHeader
            m_XHeader = new XHeader();
            // Without channel names the reader stays empty: YHeaders remains null, so every later
            // ReadData returns false.
            if (m_XMLInfo.aChannelNames == null)
                return;
            if (m_XMLInfo.aChannelNames.Length < 1)
                return;
            m_XHeader.ChannelCount = m_XMLInfo.aChannelNames.Length;
            m_XHeader.X0 = 0;
            m_XHeader.XStep = 1;
            m_XHeader.Name = "Logging";
            m_XHeader.RecordingComment = "Perception XML Logging file";
            m_XHeader.Year = m_XMLInfo.Year;
            m_XHeader.nYearDay = m_XMLInfo.nYearDay;
            m_XHeader.dTimeOfDay = m_XMLInfo.dTimeOfDay;
            // --------------fill m_YHeader
            m_YHeaders = new List<YHeader>();
            for (int i = 0; i < m_XHeader.ChannelCount; i++)
            {
                YHeader hdr = new YHeader();
                hdr.Name = m_XMLInfo.aChannelNames[i];
                // aYUnits has the same length as aChannelNames, so index i always has a unit,
                // possibly empty.
                hdr.YUnits = m_XMLInfo.aYUnits[i];
                hdr.StartTime = m_XHeader.X0;
                m_YHeaders.Add(hdr);
            }
            // read the data
            if (m_oData == null)
                ReadData(out m_oData);  // data come in already with raw values
        }

        public bool ReadData()
        {
            if (m_oData == null)
                return ReadData(out m_oData);
            return true;
        }
        /// <summary>
        /// Rereads the whole file and compares the new matrix with the held one, column by column,
        /// before replacing it. It sets bDataChanged, bDataAdded and the changed time range on each
        /// channel, so XMLRecording knows which displays to refresh.
        /// </summary>
        public bool ReadDataAgain(XMLRecorder xmlRecorder)
        {
            object oReadData = null;
            if (!ReadData(out oReadData))
                return false;
            if (oReadData == null)
                return false;
            if (m_YHeaders == null)
                return false;
            double[,] oData = m_oData as double[,];
            double[,] oNewData = oReadData as double[,];
            int nNewChannels = oNewData.GetLength(1);
            int nNewDatalines = oNewData.GetLength(0);
            int nChannels = oData == null ? nNewChannels : oData.GetLength(1);
            int nDatalines = oData == null ? 0 : oData.GetLength(0);

            // first update the raw data: Problem we dont know how many lines have been written till the last xml defect...
            if (nNewDatalines != nDatalines)
            {
                // A different line count is pushed to the sweep; XHeader.SampleCount was already
                // updated by the ReadData call above.
                xmlRecorder.XmlSweep.SetSampleCount(XHeader.SampleCount);
            }
            // Column i of the matrix belongs to Channels[i + 1], and the loop stops at the smaller
            // column count of the old and new data.
            for (int i = 0; i < nNewChannels && i < nChannels && i <= xmlRecorder.Channels.Count; i++)
            {
                XMLChannel xmlChannel = (XMLChannel)xmlRecorder.Channels[i + 1];
                xmlChannel.bDataChanged = false;
                // Only rows present in both matrices are compared; a change in line count is
                // handled by the checks below.
                for (int j = 0; j < nNewDatalines && j < nDatalines; j++)
                {
                    if (oNewData[j, i] != oData[j, i])
                    {
                        // NaN never equals NaN, so two NaN cells pass the first test; this second
                        // test ignores cells that are empty in both reads.
                        if ((!double.IsNaN(oNewData[j, i])) || (!double.IsNaN(oData[j, i])))
                        {
                            xmlChannel.bDataChanged = true;
                            break;
                        }
                    }
                }
                if (nNewDatalines > nDatalines)
                {
                    xmlChannel.bDataAdded = true;
                    // For example, 100 old lines and 120 new ones, with X0 0 and XStep 1, give a
                    // changed range from 100 to 121.
                    xmlChannel.dStartChangedTime = m_XHeader.X0 + nDatalines * m_XHeader.XStep;
                    xmlChannel.dEndChangedTime = m_XHeader.X0 + (nNewDatalines + 1) * m_XHeader.XStep;
                }
                else if (nNewDatalines < nDatalines)
                {
                    // Fewer lines than before means rows have gone, so the channel is marked
                    // changed rather than added.
                    xmlChannel.bDataChanged = true;
                }
            }
            // update new dataset
            m_oData = oReadData;
            return true;
        }
        /// <summary>
        /// Reads the whole file into a new matrix using the current YHeaders as the column order,
        /// then updates each header's range and SampleCount. The held matrix is left for the caller
        /// to replace.
        /// </summary>
        public bool ReadData(out object oReadData)
        {
            oReadData = null;
            if (m_YHeaders == null)
                return false;
            if (m_YHeaders.Count < 1)
                return false;

            double[,] dData = null;
            double[] aMax;
            double[] aMin;
            if (LogFileHelper.ReadAllDoubleValuesFromXMLLog(m_Filename, m_YHeaders, out dData, out aMax, out aMin))
            {
                //  Update YHeaders with local minimum and maximum values
                for (int i = 0; i < m_YHeaders.Count; i++)
                {
                    setYHeadersMaxMin(i, aMax[i], aMin[i]);
                }
                // set new sampleCount 
                m_XHeader.SampleCount = dData.GetLength(0);

                oReadData = dData;
                return true;
            }
            return false;
        }

        /// <summary>
        /// YHeader is a struct, so the list element is rebuilt and written back; changing a copy
        /// taken from the list would have no effect.
        /// </summary>
        void setYHeadersMaxMin(int nIndex, double dMaxVal, double dMinVal)
        {
            YHeader hdr = new YHeader();
            hdr.Name = m_YHeaders[nIndex].Name;
            hdr.YUnits = m_YHeaders[nIndex].YUnits;
            hdr.StartTime = m_YHeaders[nIndex].StartTime;
            // A flat channel gets a nonzero range. A constant 0 becomes -1 to 1, a constant 5
            // becomes 4.5 to 5.5, and a constant -4 becomes -4.4 to -3.6.
            if (dMaxVal == dMinVal)
            {
                if (dMaxVal == 0)
                {
                    dMaxVal = 1.0;
                    dMinVal = -1.0;
                }
                else
                {
                    dMaxVal += 0.1 * Math.Abs(dMaxVal);
                    dMinVal -= 0.1 * Math.Abs(dMinVal);
                }
            }
            hdr.Maximum = dMaxVal;
            hdr.Minimum = dMinVal;
            m_YHeaders[nIndex] = hdr;
        }
        /// <summary>
        /// FirstSample is counted from 1, so sample k of the channel is row k - 1 of the matrix.
        /// </summary>
        public void Waveform(int nChannelID, int FirstSample, int ResultCount, out object Data)
        {
            Data = null;
            if (m_oData == null)
            {
                if (!ReadData(out m_oData))
                    return;
                if (m_oData == null)
                    return;
            }

            // ResultCount is cut to the samples left from FirstSample. For example, SampleCount
            // 100, FirstSample 95 and ResultCount 10 give 6 values from rows 94 to 99.
            if(ResultCount > m_XHeader.SampleCount - FirstSample +1)
                ResultCount = this.m_XHeader.SampleCount - FirstSample +1;

            // there must be at least 1 result
            if (ResultCount < 1)
                return;

            // Data is a new one-dimensional array, so the caller can keep it after a reread
            // replaces the matrix.
            double[] dResult = new double[ResultCount];
            double[,] _data = (double[,])m_oData;
            for (int i = 0; i < ResultCount; i++)
                dResult[i] = _data[FirstSample + i-1, nChannelID];
            Data = dResult;
        }
    }
}
