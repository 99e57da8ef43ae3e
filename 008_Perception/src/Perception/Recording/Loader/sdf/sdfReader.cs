/*
 * Reads one sdf file through a BinaryReader over its stream. Construction immediately parses the
 * fixed binary header and its text block into sdfhdr and derives xHeader from it, so the stream
 * must be positioned at the file start. ReadYHeader later turns the stored gain and offset into a
 * vertical scale. ReadData returns raw sample bytes from positions after the header. It keeps the
 * last two blocks read in a two-slot cache, under a lock on the stream, so concurrent callers
 * cannot interleave seek and read.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Perception.Recording.Loader.sdf
{
    /// <summary>
    /// Time axis and recording info derived by ReadXHeader from the parsed sdfHeader; Length and
    /// SampleCount hold the same value.
    /// </summary>
    struct XHeader
    {
        public Int32 Length;
        public Int32 SampleCount;
        public String XUnits;
        public Double X0;
        public Double XStep;
        public Int32 RecordingYear;
        public Int32 RecordingDayOfYear;
        public Double TimeOfDay;
        public String RecordingComment;
    }
    /// <summary>
    /// Channel name, units and vertical scale derived by ReadYHeader; Y0 and YStep are the header
    /// offset and gain narrowed to float.
    /// </summary>
    struct YHeader
    {
        public String Name;
        public String YUnits;
        public Single Y0;
        public Single YStep;
        public Single Maximum;
        public Single Minimum;
    }

    
    // class to manage and hold the contents of an opened sdf recorded file
    internal class sdfReader : BinaryReader
    {
        internal sdfReader(String afileName, System.IO.Stream Input)
            : base(Input)
        {
            System.Globalization.CultureInfo Invariant = System.Globalization.CultureInfo.InvariantCulture;

            // -1 keeps either cache slot from matching a request before it has been filled.
            m_nPreviousOffset1 = m_nPreviousOffset2 = -1;
            
            // The first miss fills slot 1.
            m_nCachedBytesToDiscard = 1;

            FileName = afileName;
            
            // Reads from the current stream position, so Input must not have been advanced; also
            // sets xHeader.
            sdfhdr = ReadHeader();           
        }


        /// <summary>
        /// Consumes nLength bytes (fewer only at end of stream), decodes them with the system
        /// default code page and cuts the text at the first NUL, so zero-padded fixed-width fields
        /// come back trimmed.
        /// </summary>
        internal String ReadAnsiString(int nLength)
        {
            Byte[] txtBytes = ReadBytes(nLength);
            String str = Encoding.Default.GetString(txtBytes);
            int idx = str.IndexOf('\0');
            if (idx < 0)
                return str;
            return str.Substring(0, idx);
        }

        /// <summary>
        /// Field order and widths must match the file layout byte for byte; the 328 bytes read here
        /// are what sdfHeader.HeaderSize records. Single bytes are widened to Int16 or cast to
        /// char.
        /// </summary>
        internal sdfHeader ReadHeader()
        {
            sdfHeader hdr = new sdfHeader();
            hdr.btVersion = (char)ReadByte();
            hdr.btPrecision = ReadByte();
            hdr.btOffset = ReadByte();
            hdr.btFlags = (char)ReadByte();
            hdr.btCard = ReadByte();
            hdr.btModule = ReadByte();
            hdr.btChannel = ReadByte();
            hdr.btIsDigital = ReadByte();
            hdr.dummy1 = ReadAnsiString(8);
            hdr.dbOffset = ReadDouble();
            hdr.dbGain = ReadDouble();
            // Only 4 bytes are read here, although the field is 64-bit.
            hdr.SampleCount = ReadUInt32();
            hdr.dummy2 = ReadAnsiString(4);
            hdr.dbMeasClk = ReadDouble();
            hdr.dbStartTime = ReadDouble();
            hdr.dbTimeShift = ReadDouble();
            hdr.ulFastScanRecScans = ReadUInt32();
            // Any nonzero 32-bit value counts as a preview being present.
            if (0 != ReadUInt32())
            {
                hdr.bPreviewIncluded = true;
            } else {
                hdr.bPreviewIncluded = false;
            }
            // 256-byte text block whose lines ReadSubHeader parses.
            String str = ReadAnsiString(256);

            ReadSubHeader(hdr, str);

            // xHeader is derived from the finished header, so it depends on the time, units and
            // project name set by ReadSubHeader.
            xHeader = ReadXHeader(hdr);

            return hdr;
        }

        private XHeader ReadXHeader(sdfHeader mainHeader)
        {
            XHeader hdr = new XHeader();
            // Both length fields take the header's sample count, narrowed to int.
            hdr.Length = hdr.SampleCount = (int)mainHeader.SampleCount;
            hdr.XUnits = mainHeader.XUnits;
            // Time origin is the start time and the step is the measurement clock value, both used
            // as stored.
            hdr.X0 = mainHeader.dbStartTime;
            hdr.XStep = mainHeader.dbMeasClk;
            // The time is split into year, day of year and seconds since midnight; hdr.Time was
            // already converted to UTC in ReadSubHeader.
            hdr.RecordingYear = mainHeader.Time.Year;
            hdr.RecordingDayOfYear = mainHeader.Time.DayOfYear;
            hdr.TimeOfDay = mainHeader.Time.TimeOfDay.TotalSeconds;
            hdr.RecordingComment = mainHeader.ProjectName;

            return hdr;
        }

        /// <summary>
        /// Depends on sdfhdr set by the constructor. Minimum is the offset and Maximum is 65536
        /// steps above it, the span of a 16-bit raw sample as read by sdfRecorder.Waveform.
        /// Example: gain 0.001 and offset -32 give Minimum -32 and Maximum 33.536.
        /// </summary>
        internal YHeader ReadYHeader()
        {
            YHeader hdr;
            hdr.Name = sdfhdr.ChannelName;
            hdr.YUnits = sdfhdr.YUnits;
            hdr.YStep = (float)sdfhdr.dbGain;
            hdr.Y0 = (float)sdfhdr.dbOffset;
            hdr.Maximum = 65536 * hdr.YStep + (float)sdfhdr.dbOffset;
            hdr.Minimum = (float)sdfhdr.dbOffset;
            return hdr;
        }

        /// <summary>
        /// Tries the listed month-first patterns with the current culture, then the same patterns
        /// with the year moved to the front; if neither matches, returns false and sets aDateTime
        /// to the current local time.
        /// </summary>
        private Boolean ParseTimeStamp(String strTime, out DateTime aDateTime)
        {
            // Removes a " - " separator between date and time so that the space-separated patterns
            // can match.
            strTime = strTime.Replace(" - ", " ");
            strTime = strTime.Trim();
            string[] aFormat = {"M/d/yyyy h:mm:ss tt",
                                       "M/d/yyyy h:mm tt",
                                       "MM/dd/yyyy hh:mm:ss",
                                       "M/d/yyyy h:mm:ss",
                                       "M/d/yyyy hh:mm tt",
                                       "M/d/yyyy hh tt",
                                       "M/d/yyyy h:mm",
                                       "M/d/yyyy h:mm",
                                       "MM/dd/yyyy hh:mm",
                                       "M/dd/yyyy hh:mm",
                                       "MM/dd/yyyy hh:mm:ss tt",
                                       "MM/dd/yyyy hh:mm:s tt",
                                       "MM/dd/yyyy hh:m:ss tt",
                                       "MM/dd/yyyy hh:m:s tt",
                                       "MM/dd/yyyy h:mm:ss tt",
                                       "MM/dd/yyyy h:mm:s tt",
                                       "MM/dd/yyyy h:m:ss tt",
                                       "MM/dd/yyyy h:m:s tt",
                                       "M/dd/yyyy hh:mm:ss tt",
                                       "M/dd/yyyy hh:mm:s tt",
                                       "M/dd/yyyy hh:m:ss tt",
                                       "M/dd/yyyy hh:m:s tt",
                                       "M/dd/yyyy h:mm:ss tt",
                                       "M/dd/yyyy h:mm:s tt",
                                       "M/dd/yyyy h:m:ss tt",
                                       "M/dd/yyyy h:m:s tt",
                                       "M/d/yyyy hh:mm:ss tt",
                                       "M/d/yyyy hh:mm:s tt",
                                       "M/d/yyyy hh:m:ss tt",
                                       "M/d/yyyy hh:m:s tt",
                                       "M/d/yyyy h:mm:ss tt",
                                       "M/d/yyyy h:mm:s tt",
                                       "M/d/yyyy h:m:ss tt",
                                       "M/d/yyyy h:m:s tt",
                                       "MM/d/yyyy hh:mm:ss tt",
                                       "MM/d/yyyy hh:mm:s tt",
                                       "MM/d/yyyy hh:m:ss tt",
                                       "MM/d/yyyy hh:m:s tt",
                                       "MM/d/yyyy h:mm:ss tt",
                                       "MM/d/yyyy h:mm:s tt",
                                       "MM/d/yyyy h:m:ss tt",
                                       "MM/d/yyyy h:m:s tt",
                                       "MM/dd/yyyy hh:mm:ss",
                                       "MM/dd/yyyy hh:mm:s",
                                       "MM/dd/yyyy hh:m:ss",
                                       "MM/dd/yyyy hh:m:s",
                                       "MM/dd/yyyy h:mm:ss",
                                       "MM/dd/yyyy h:mm:s",
                                       "MM/dd/yyyy h:m:ss",
                                       "MM/dd/yyyy h:m:s",
                                       "M/dd/yyyy hh:mm:ss",
                                       "M/dd/yyyy hh:mm:s",
                                       "M/dd/yyyy hh:m:ss",
                                       "M/dd/yyyy hh:m:s",
                                       "M/dd/yyyy h:mm:ss",
                                       "M/dd/yyyy h:mm:s",
                                       "M/dd/yyyy h:m:ss",
                                       "M/dd/yyyy h:m:s",
                                       "M/d/yyyy hh:mm:ss",
                                       "M/d/yyyy hh:mm:s",
                                       "M/d/yyyy hh:m:ss",
                                       "M/d/yyyy hh:m:s",
                                       "M/d/yyyy h:mm:ss",
                                       "M/d/yyyy h:mm:s",
                                       "M/d/yyyy h:m:ss",
                                       "M/d/yyyy h:m:s",
                                       "MM/d/yyyy hh:mm:ss",
                                       "MM/d/yyyy hh:mm:s",
                                       "MM/d/yyyy hh:m:ss",
                                       "MM/d/yyyy hh:m:s",
                                       "MM/d/yyyy h:mm:ss",
                                       "MM/d/yyyy h:mm:s",
                                       "MM/d/yyyy h:m:ss",
                                       "MM/d/yyyy h:m:s",

                                   };
            try
            {
                if (DateTime.TryParseExact(strTime, aFormat, null, System.Globalization.DateTimeStyles.None, out aDateTime))
                {
                    return true;
                }
                // Rewrites each pattern to year-first, for example "M/d/yyyy h:mm:ss tt" becomes
                // "yyyy/M/d h:mm:ss tt".
                for (int nIndex = 0; nIndex < aFormat.Length; nIndex++)
                {
                    aFormat[nIndex] = "yyyy/" + aFormat[nIndex].Replace("/yyyy", "");
                }
                if (DateTime.TryParseExact(strTime, aFormat, null, System.Globalization.DateTimeStyles.None, out aDateTime))
                {
                    return true;
                }

                aDateTime = DateTime.Now;
                return false;
            }
            catch
            {
                // Any exception during parsing is treated as no match.
                aDateTime = DateTime.Now;
            }
            return false;
        }

        /// <summary>
        /// Expects at least eight newline-separated lines: generator info, a timestamp, then
        /// tab-separated pairs for project, channel ID, channel name, input range, axis labels and
        /// axis units. With fewer lines nothing is set, leaving Time at its default and the names
        /// and units null.
        /// </summary>
        private void ReadSubHeader(sdfHeader hdr, String strBuffer)
        {
            String[] strLines = strBuffer.Split('\n');
            if (strLines.Length < 8)
                return;
            hdr.GeneratedInfo = strLines[0];
            String str = strLines[1].ToString();

            // Fallback used when the timestamp cannot be parsed: the file's creation time.
            DateTime aDateTime = System.IO.File.GetCreationTime(this.FileName);
            hdr.Time = aDateTime;
            // Parse order is the culture's own format first, then the marker case below, then the
            // explicit pattern list.
            if (DateTime.TryParse(str, out aDateTime))
            {
                hdr.Time = aDateTime;
            }
            else if (str.Contains("¿ÀÈÄ "))
            {
                // When the marker text is present it is removed and a short tail after the last
                // dot (fewer than five characters counted from the dot) is dropped. A parsed hour
                // before 12 is then moved 12 hours later.
                str = str.Replace("¿ÀÈÄ ", "");
                int index = str.LastIndexOf('.');
                if (index != -1 && str.Length - index < 5)
                {
                    str = str.Substring(0, index);
                }
                if (ParseTimeStamp(str, out aDateTime))
                {
                    hdr.Time = aDateTime.Hour < 12 ? aDateTime.AddHours(12) : aDateTime;
                }
            }
            else if (ParseTimeStamp(str, out aDateTime))
            {
                hdr.Time = aDateTime;
            }

            // A time with Kind Unspecified or Local is taken as local time and converted to UTC.
            hdr.Time = TimeZoneInfo.ConvertTimeToUtc(hdr.Time);

            String strField;
            // Each of these lines is label, tab, value; only the value is kept, and a line without
            // a tab leaves the field unchanged.
            if (GetLineFields(strLines[2], out strField, out str))
            {
               hdr.ProjectName = str;
            }

            if (GetLineFields(strLines[3], out strField, out str))
            {
               hdr.ChannelID = str;
            }

            if (GetLineFields(strLines[4], out strField, out str))
            {
               hdr.ChannelName = str;
            }

            if (GetLineFields(strLines[5], out strField, out str))
            {
                double dblTemp;
               // Strips letters and spaces before parsing, so "10 V" gives 10; if what remains
               // cannot be parsed, the range defaults to 1.
               String strData = System.Text.RegularExpressions.Regex.Replace(str, "[A-Za-z ]", "");
               if (Double.TryParse(strData, out dblTemp))
               {
                  hdr.InputRange = dblTemp;
               } else {
                  hdr.InputRange = 1;
               }
            }

            // For the label and unit lines the first field is for X and the second for Y.
            if (GetLineFields(strLines[6], out strField, out str))
            {
               hdr.XLabel = strField;
               hdr.YLabel = str;
            }

            if (GetLineFields(strLines[7], out strField, out str))
            {
               hdr.XUnits = strField;
               hdr.YUnits = str;
            }           
        }

        /// <summary>
        /// Returns false with both outputs empty when the line is null, empty or has no tab; fields
        /// after the second are ignored.
        /// </summary>
        private Boolean GetLineFields(String strIn, out String str1Out, out String str2Out)
        {
            str1Out = String.Empty;
            str2Out = String.Empty;
            if (String.IsNullOrEmpty(strIn))
                return false;
            String[] str = strIn.Split('\t');
            if (str.Length < 2)
                return false;
            str1Out = str[0];
            str2Out = str[1];
            return true;
        }

        /// <summary>
        /// nOffset counts from the start of sample data, so the header size is added. A request
        /// matching a slot's offset and count returns that slot's array itself, so callers must not
        /// modify it.
        /// </summary>
        internal byte[] ReadData(long nOffset, int nCount)
        {
            lock (this.BaseStream)
            {
                nOffset = nOffset + sdfhdr.HeaderSize;
                // On a hit, the other slot becomes the one the next miss overwrites, so the block
                // just reused is kept.
                if (m_nPreviousOffset1 == nOffset && m_nPreviousCount1 == nCount)
                {
                    m_nCachedBytesToDiscard = 2;        // retain cached 1 -- only 2 will be trashed
                    return m_CachedBytes1;
                }
                if (m_nPreviousOffset2 == nOffset && m_nPreviousCount2 == nCount)
                {
                    m_nCachedBytesToDiscard = 1;        // retain cached 2 -- only 1 will be trashed
                    return m_CachedBytes2;
                }

                // On a miss the slot chosen by m_nCachedBytesToDiscard is refilled, and the slot
                // choice does not change, so consecutive misses keep overwriting the same slot.
                // Example: A misses into slot 1, a repeat of A hits and selects slot 2, and a
                // following B misses into slot 2, keeping A.
                BaseStream.Seek(nOffset, SeekOrigin.Begin);
                if (m_nCachedBytesToDiscard == 1)       // read into 1 -- leaving 2 intact
                {
                    // ReadBytes can return fewer than nCount bytes near the end of the file; the
                    // short array is cached and returned as it is.
                    m_CachedBytes1 = ReadBytes(nCount);
                    m_nPreviousOffset1 = nOffset;
                    m_nPreviousCount1 = nCount;
                    return m_CachedBytes1;
                }
                m_CachedBytes2 = ReadBytes(nCount);     // read into 2 -- leaving 1 intact
                m_nPreviousOffset2 = nOffset;
                m_nPreviousCount2 = nCount;
                return m_CachedBytes2;
            }
        }

        public sdfHeader sdfhdr;

        public String FileName;
        public XHeader xHeader;


        // Fields

        private Int64 m_nPreviousOffset1;
        private Int64 m_nPreviousCount1;

        private Int64 m_nPreviousOffset2;
        private Int64 m_nPreviousCount2;

        /// <summary>
        /// 1 or 2: which cache slot the next miss overwrites.
        /// </summary>
        private Int32 m_nCachedBytesToDiscard;
        private Byte[] m_CachedBytes1;
        private Byte[] m_CachedBytes2;
    }
}
