using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Entities.ConnectionInfos;
using Seldavik.Api.Common.Enums;

namespace Seldavik.Custom.Privalix.HardwareModel
{
    /// <summary>
    /// A Privalix gateway, streamed through the native streaming library
    /// </summary>
    internal class PrivalixDevice : Device
    {
        internal const string PrivalixModel = "PrivalixGW";

        public PrivalixDevice()
        {
            this.Model = PrivalixModel;
            this.DataRateDomain = DataRateDomainType.dataRateDomainSignal;
            this.Timeout = 5000;
        }

        /// <summary>
        /// The device id of the gateway in the streaming sessions
        /// </summary>
        public int StreamingUniqueID { get; set; }

        public DataRateDomainType DataRateDomain { get; set; }

        /// <summary>
        /// Time in ms the streaming may take to reach a state
        /// </summary>
        public int Timeout { get; set; }

        public override string GetUniqueID()
        {
            StreamingConnectionInfo info = this.ConnectionInfo as StreamingConnectionInfo;
            return this.Model + "@" + (info == null ? this.SerialNo : info.IpAddress);
        }
    }
}
