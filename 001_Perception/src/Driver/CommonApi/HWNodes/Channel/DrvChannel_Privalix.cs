namespace Perception.Driver.CommonApi.HWNodes.Channel
{
    using System;
    using System.Runtime.InteropServices;

    using Perception.Driver.CommonApi.HWNodes.Recorder;
    using Perception.Driver.Base;
    using Perception.Driver.CommonApi;
    using Perception.CommonApi.APIWrapper;

    /// <summary>
    /// PrivalixDrvChannel - channel of a Privalix device, based on the common channel.
    /// </summary>
    /// <seealso cref="Perception.Driver.CommonApi.HWNodes.Channel.DrvChannel" />
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(PerceptionDriver._IDrvCtrlChannelEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    public class DrvChannel_Privalix : DrvChannel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DrvChannel_Privalix"/> class.
        /// </summary>
        /// <param name="recorder">The recorder.</param>
        /// <param name="channelIndex">Index of the channel.</param>
        public DrvChannel_Privalix(DrvRecorder recorder, int channelIndex)
            : base(recorder, channelIndex)
        {
        }
    }
}
