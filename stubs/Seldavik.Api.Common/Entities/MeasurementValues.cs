// Stand-in for the vendor's Common API (Seldavik.Api.Common.Entities): the values of one signal from one fetch.
using Seldavik.Api.Common.Enums;

namespace Seldavik.Api.Common.Entities
{
    public class MeasurementValues
    {
        public MeasurementValues(double[] values, double[] timestamps, MeasurementValueState[] states, bool bufferOverrunOccurred)
        {
            Values = values;
            Timestamps = timestamps;
            States = states;
            UpdatedValueCount = values.Length;
            BufferOverrunOccurred = bufferOverrunOccurred;
        }

        /// <summary>The number of values this fetch brought.</summary>
        public int UpdatedValueCount { get; private set; }

        public double[] Values { get; private set; }

        /// <summary>In seconds: for sync signals relative to the measurement's start.</summary>
        public double[] Timestamps { get; private set; }

        public MeasurementValueState[] States { get; private set; }

        /// <summary>True when more values arrived since the last fetch than the buffer holds; the oldest were dropped.</summary>
        public bool BufferOverrunOccurred { get; private set; }
    }
}
