namespace Perception.Driver.CommonApi.HWNodes.Channel
{
    using System;
    using System.Runtime.InteropServices;

    using Perception.Driver.CommonApi.HWNodes.Recorder;
    using Perception.Driver.Base;
    using Perception.Driver.CommonApi;
    using Perception.CommonApi.APIWrapper;
using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Channel 
    /// </summary>
    /// <seealso cref="Perception.Driver.CommonApi.HWNodes.Channel.DrvChannel" />
    [ExcludeFromCodeCoverage]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(PerceptionDriver._IDrvCtrlChannelEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    public class DrvChannel_MX1609 : DrvChannel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DrvChannel_MX1609"/> class.
        /// </summary>
        /// <param name="recorder">The recorder.</param>
        /// <param name="channelIndex">Index of the channel.</param>
        public DrvChannel_MX1609(DrvRecorder recorder, int channelIndex)
            : base(recorder, channelIndex)
        {
        }
    }
}
