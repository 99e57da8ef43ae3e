// Stand-in for the driver server's framework (Perception.Driver.Base): checks that a sync block's values fit its times.
// A block whose last value lies off the fixed interval (by more than half an interval) holds a time jump before that
// value: it is split into the values that fit and the last value at the block's end time.
using System;

namespace Perception.Driver.Base
{
	public static class TimeJumpHandler
	{
		public static SyncDataBlock[] CheckForTimeJumpsWithinBlock(SyncDataBlock block)
		{
			double[] values = block.Values;
			if (values == null || values.Length < 2)
			{
				return new SyncDataBlock[] { block };
			}

			double expectedEnd = block.StartTime + (values.Length - 1) * block.SampleInterval;
			if (Math.Abs(block.EndTime - expectedEnd) <= block.SampleInterval / 2)
			{
				return new SyncDataBlock[] { block };
			}

			double[] before = new double[values.Length - 1];
			Array.Copy(values, before, before.Length);
			SyncDataBlock first = new SyncDataBlock(block.ChannelIndex, block.StartTime, block.StartTime + (before.Length - 1) * block.SampleInterval, block.SampleInterval, block.UtcStartTime);
			first.SetData(before);

			SyncDataBlock last = new SyncDataBlock(block.ChannelIndex, block.EndTime, block.EndTime, block.SampleInterval, block.UtcStartTime.AddSeconds(block.EndTime - block.StartTime));
			last.SetData(new double[] { values[values.Length - 1] });

			return new SyncDataBlock[] { first, last };
		}
	}
}
