// Stand-in for the driver server's framework (Perception.Driver.Base): the blocks of samples a recorder hands the server
// per data interval. A sync block holds values at a fixed interval from its start; an async block has a time stamp a value.
using System;

namespace Perception.Driver.Base
{
	public abstract class DataBlock
	{
		protected DataBlock(int ChannelIndex, double StartTime, double EndTime, double SampleInterval, DateTime UtcStartTime)
		{
			this.ChannelIndex = ChannelIndex;
			this.StartTime = StartTime;
			this.EndTime = EndTime;
			this.SampleInterval = SampleInterval;
			this.UtcStartTime = UtcStartTime;
		}

		/// <summary>The channel's index in its recorder (from 1).</summary>
		public int ChannelIndex { get; private set; }

		/// <summary>Time of the first value, seconds.</summary>
		public double StartTime { get; private set; }

		/// <summary>Time of the last value, seconds.</summary>
		public double EndTime { get; private set; }

		/// <summary>Seconds between two values.</summary>
		public double SampleInterval { get; private set; }

		/// <summary>The first value's time as a UTC date.</summary>
		public DateTime UtcStartTime { get; private set; }

		public double[] Values { get; protected set; }
	}

	public class SyncDataBlock : DataBlock
	{
		public SyncDataBlock(int ChannelIndex, double StartTime, double EndTime, double SampleInterval, DateTime UtcStartTime)
			: base(ChannelIndex, StartTime, EndTime, SampleInterval, UtcStartTime)
		{
		}

		public void SetData(double[] Values)
		{
			this.Values = Values;
		}
	}

	public class AsyncDataBlock : DataBlock
	{
		public AsyncDataBlock(int ChannelIndex, double StartTime, double EndTime, double SampleInterval, DateTime UtcStartTime)
			: base(ChannelIndex, StartTime, EndTime, SampleInterval, UtcStartTime)
		{
		}

		/// <summary>The time of each value, seconds.</summary>
		public double[] TimeStamps { get; private set; }

		public void SetData(double[] Values, double[] TimeStamps)
		{
			this.Values = Values;
			this.TimeStamps = TimeStamps;
		}
	}
}
