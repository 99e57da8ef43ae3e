/*
 * Puts sdf readers behind one recorder. InitChannels makes one channel per reader, and InitData
 * builds the single recorded sweep from the first reader's time axis. Waveform turns a channel's
 * sample request into a byte read on that channel's reader and returns the samples as UInt16
 * values. Dispose closes each reader and, with it, its stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Perception.Recording.Loader;
using Perception.Recording.Loader.Base;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Perception.Recording.Loader.sdf
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    internal class sdfRecorder : DataRecorder, IDisposable
    {
        internal sdfRecorder(string RecorderName, DataGroup Group, Color PrimColor, Color SecColor) : base(RecorderName, Group)
        {
            m_Readers = new List<sdfReader>();
            m_Valid = true;
            m_PrimaryColor = PrimColor;
            m_SecondaryColor = SecColor;
        }

        public void AddReader(sdfReader NewReader)
        {
            m_Readers.Add(NewReader);
        }

        public Boolean Valid
        {
            get { return m_Valid; }
        }

        public void Dispose()
        {
            foreach(sdfReader aReader in m_Readers)
            {
                aReader.Close();
            }
        }

        /// <summary>
        /// Channel IDs are the readers' positions in m_Readers, which Waveform uses to find the
        /// reader again.
        /// </summary>
        protected override void InitChannels()
        {
            int nChannelNumber = 0;

            foreach (sdfReader aReader in m_Readers)
            {
                YHeader yHdr = aReader.ReadYHeader();

                AddChannel(new sdfChannel(this, yHdr, nChannelNumber++, m_PrimaryColor, m_SecondaryColor));
            }
        }

        protected override void InitData()
        {
            // Needs at least one reader; only the first reader's start, step and count define the
            // sweep.
            sdfReader aReader = m_Readers[0];
            var aSweep = new DataSweep(aReader.xHeader.X0, aReader.xHeader.XStep, aReader.xHeader.SampleCount);
            aSweep.SetTriggerInfo(0);
            this.AddSweep(RecordingInterface.DataSourceSelect.SWEEPRECORDED, aSweep);
        }

        internal void Waveform(sdfChannel Channel, DataSweep Sweep, int FirstSample, int ResultCount, out Object Data)
        {
            Data = null;
            short nBytesPerUShort = 2;

            // FirstSample is 1-based with 2 bytes per sample: sample 1 starts at byte 0 and sample
            // 991 at byte 1980.
            int nOffset = (FirstSample -1) * nBytesPerUShort;

            // Clamps the count to the samples left: with 1000 samples, FirstSample 991 and
            // ResultCount 50, min(10, 50) gives 10 values (20 bytes); a start past the end gives
            // 0.
            ResultCount = Math.Max(0, (int)Math.Min((int)m_Readers[Channel.m_ChannelID].sdfhdr.SampleCount - FirstSample + 1, ResultCount));
            int nCount = ResultCount  * nBytesPerUShort;

           byte[] binaryData = m_Readers[Channel.m_ChannelID].ReadData(nOffset, nCount);
           UInt16[] newBinaryData = new UInt16[ResultCount];
           // Copies into a new array so the reader's cached bytes are not handed out; if the read
           // came back short, the trailing values stay 0.
           System.Buffer.BlockCopy(binaryData, 0, newBinaryData, 0, Math.Min(nCount, binaryData.Length));

            Data = newBinaryData;
        }

        // Fields

        protected List<sdfReader> m_Readers;
        private Color m_PrimaryColor;
        private Color m_SecondaryColor;
        private Boolean m_Valid;
    }
}
