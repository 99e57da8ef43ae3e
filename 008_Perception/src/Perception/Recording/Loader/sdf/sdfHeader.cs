/*
 * Plain data holder filled by sdfReader: fixed binary header fields in read order, then values
 * parsed from the text block.
 */
using System;

namespace Perception.Recording.Loader.sdf
{
    public class sdfHeader
    {
        public Char btVersion;
        public Int16 btPrecision;
        public Int16 btOffset;
        public Char btFlags;
        public Int16 btCard;
        public Int16 btModule;
        public Int16 btChannel;
        public Int16 btIsDigital;
        public String dummy1;
        public Double dbOffset;
        public Double dbGain;
        public UInt64 SampleCount;
        public String dummy2;
        public Double dbMeasClk;
        public Double dbStartTime;
        public Double dbTimeShift;
        public UInt64 ulFastScanRecScans;
        public Boolean bPreviewIncluded;
        public String strHeader;

        public String GeneratedInfo;
        public DateTime Time;
        public String ProjectName;
        public String ChannelID;
        public String ChannelName;
        public Double InputRange;
        public String XLabel;
        public String YLabel;
        public String XUnits;
        public String YUnits;

        /// <summary>
        /// Bytes consumed by ReadHeader before sample data: eight single bytes, 64 bytes of
        /// padding, numbers and counts, and 256 bytes of text, 8+64+256 = 328; ReadData adds it to
        /// every sample offset.
        /// </summary>
        public long HeaderSize = 328;
    }
}
