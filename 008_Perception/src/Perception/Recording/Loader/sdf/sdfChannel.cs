/*
 * Presents one sdf file as a display channel. The constructor copies name, units and colors from a
 * YHeader and adds a vertical scale from its offset and step. Waveform passes sample requests to
 * the owning sdfRecorder, which reads the raw data.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using Perception.Recording.Loader.Base;
namespace Perception.Recording.Loader.sdf
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    internal class sdfChannel : DataChannel
    {
        /// <summary>
        /// Position of this channel's reader in the recorder's reader list; sdfRecorder.Waveform
        /// indexes that list with it.
        /// </summary>
        public int m_ChannelID;
        private YHeader m_YHeader;

        internal sdfChannel(DataRecorder Recorder, YHeader hdr, int ChannelID, Color PrimColor, Color SecColor) : base(Recorder)
        {
            m_YHeader = hdr;
            m_ChannelID = ChannelID;
            Name = hdr.Name;
            YUnits = hdr.YUnits;
            PrimaryColor = PrimColor;
            SecondaryColor = SecColor;

            var v = new Perception.Recording.Loader.Base.DataVNorm(double.MinValue, hdr.Y0, hdr.YStep);
            v.DisplayFrom = hdr.Maximum;
            v.DisplayTo = hdr.Minimum;
            this.AddVNorm(v);
            
        }

        public override void Waveform(DataSweep Sweep, int FirstSample, int ResultCount, out Object Data)
        {
            Data = null;
            (Recorder as sdfRecorder).Waveform(this, Sweep, FirstSample, ResultCount, out Data);
        }
    }
}
