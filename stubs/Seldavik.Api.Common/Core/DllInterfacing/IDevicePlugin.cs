// Stand-in for the vendor's Common API (Seldavik.Api.Common.Core.DllInterfacing): the contract between the API and the
// device plug-in assemblies it loads (Seldavik.Custom.*.dll beside it, one public IDevicePlugin class each).
using System;
using System.Collections.Generic;
using Seldavik.Api.Common.Entities;
using Seldavik.Api.Common.Entities.Problems;
using Seldavik.Api.Common.Entities.Signals;

namespace Seldavik.Api.Common.Core.DllInterfacing
{
    public interface IDevicePlugin : IDisposable
    {
        /// <summary>The devices of this plug-in's kind that answer, with their connectors, channels and signals.</summary>
        List<Device> Scan();

        /// <summary>Connects; what fails goes to problems.</summary>
        void Connect(Device device, List<Problem> problems);

        void Disconnect(Device device);

        /// <summary>Starts streaming the signals of the device; disposing the stream stops it.</summary>
        IDeviceStream StartStreaming(Device device, IList<Signal> signals, int timeout);
    }

    public interface IDeviceStream : IDisposable
    {
        /// <summary>Copies the samples that arrived for signals[signalIndex] since the last read (at most buffer.Length) and returns their number.</summary>
        int Read(int signalIndex, double[] buffer);
    }
}
