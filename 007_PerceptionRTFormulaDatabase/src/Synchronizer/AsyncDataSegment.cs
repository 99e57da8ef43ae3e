/*
 * Stores asynchronous samples as parallel value and time arrays, appended block by block. A new
 * block skips as many leading samples as there are stored samples at or after its first time.
 * Count, Samples, Times and the copy methods see only the kept samples, in append order. Each
 * block's section runs from its first to its last time, and the display range is merged over all
 * blocks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Perception.Win32;

namespace Perception.RTFormulaDatabase.Synchronizer
{
	/// <summary>
	/// Stores data as set of (value, time) pairs.
	/// </summary>
	public class AsyncDataSegment
	{
		/// <summary>
		/// Same merge as the equally spaced segment: direction from the first block, bounds widened
		/// in that direction, 0 to 0 when empty.
		/// </summary>
		public void DisplayRange(out double DisplayFrom, out double DisplayTo)
		{
			DisplayFrom = 0;
			DisplayTo = 0;

			if (m_Data.Count == 0)
				return;

			DisplayFrom = m_Data[0].DisplayFrom;
			DisplayTo = m_Data[0].DisplayTo;

			bool display_backward = DisplayFrom > DisplayTo;

			for (int i = 1; i < m_Data.Count; i++)
			{
				if (display_backward)
				{
					DisplayFrom = Math.Max(DisplayFrom, m_Data[i].DisplayFrom);
					DisplayTo = Math.Min(DisplayTo, m_Data[i].DisplayTo);
				}
				else
				{
					DisplayFrom = Math.Min(DisplayFrom, m_Data[i].DisplayFrom);
					DisplayTo = Math.Max(DisplayTo, m_Data[i].DisplayTo);
				}
			}
		}

		public double DisplayFrom
		{
			get
			{
				double display_from, display_to;
				DisplayRange(out display_from, out display_to);
				return display_from;
			}
		}
		public double DisplayTo
		{
			get
			{
				double display_from, display_to;
				DisplayRange(out display_from, out display_to);
				return display_to;
			}
		}

		List<AsyncPartialSegmentData> m_Data = new List<AsyncPartialSegmentData>();
		private int m_Count;
		/// <summary>
		/// offset must lie between 0 and Count; samples and times copied with the same offset stay
		/// paired.
		/// </summary>
		public double[] CopySamples(int offset)
		{
			var numberOfSamples = m_Count - offset;
			var samples = new double[numberOfSamples];

			var values = new List<double>(this.Samples);
			values.CopyTo(offset, samples, 0, numberOfSamples);

			return samples;
		}
		public double[] CopyTimes(int offset)
		{
			var numberOfSamples = m_Count - offset;
			var times = new double[numberOfSamples];

			var timesList = new List<double>(this.Times);
			timesList.CopyTo(offset, times, 0, numberOfSamples);

			return times;
		}

		public Section Section
		{
			get
			{
				if (m_Data.Count > 0)
					return new Section(m_Data.First().Section.Start, m_Data.Last().Section.End);

				// An empty segment reports an invalid section, with Start above End.
				return new Section(double.MaxValue, double.MinValue);
			}
		}

		internal IEnumerable<double> Samples
		{
			get
			{
				foreach (AsyncPartialSegmentData segment in m_Data)
				{
					for (int i = 0; i < segment.Count; ++i)
						yield return segment.GetData(i);
				}
			}
		}

		internal IEnumerable<double> Times
		{
			get
			{
				foreach (AsyncPartialSegmentData segment in m_Data)
				{
					for (int i = 0; i < segment.Count; ++i)
						yield return segment.GetTime(i);
				}
			}
		}

		internal int Count
		{
			get { return m_Count; }
		}

		internal AsyncDataSegment(double displayFrom, double displayTo, double[] data, double[] times)
		{
			AddData(displayFrom, displayTo, data, times);
		}

		internal bool Valid
		{
			get { return Section.Valid; }
		}

		/// <summary>
		/// times must be ascending and at least as long as data, since each kept value reads the
		/// time at the same index.
		/// </summary>
		internal void AddData(double displayFrom, double displayTo, double[] data, double[] times)
		{
			int offset = GetOffset(times);

			if (offset < 0)
			{
				percLib32.PERC_ASSERT_FAILURE_MSG("DataSegment: trying to add data which is not consecutive, offset=" + offset);
				offset = 0;
			}

			m_Count += data.Length - offset;
			m_Data.Add(new AsyncPartialSegmentData(displayFrom, displayTo, data, times, offset));
		}

		internal bool IsContinuous(double[] timesNewSection)
		{
			if (m_Data.Count == 0)
				return false;

			// True only when the new block's first time is strictly after the last block's end;
			// the size of the gap does not matter.
			return m_Data.Last().Section.IsContinuous(timesNewSection);
		}

		/// <summary>
		/// Scans stored times from the newest back to the last one before the new first time; the
		/// stored samples after it are the overlap. Stored times [1, 2, 3, 4] and a new first time
		/// of 3 give 2, so the first two new samples are skipped. If no stored time is earlier, the
		/// overlap stays 0.
		/// </summary>
		int GetOffset(double[] timesNewSection)
		{
			if (m_Data.Count == 0)
				return 0;

            if (timesNewSection == null || timesNewSection.Length == 0)
                return 0;

			double newSectionStartTime = timesNewSection[0];

			// find the index of the time value that is 
			// just before the start of the new section (in time)
			// assume that the timesNewSection are ordered 
			// from small (start) to big (end) timestamps.
			int overlapCount = 0;
			for (int i = Count - 1; i >= 0; i--)
			{
				if (Times.ElementAt(i) < newSectionStartTime)
				{
					overlapCount = Count - (i + 1);
					break;
				}
			}

			return Math.Max(0, overlapCount);
		}

		class AsyncPartialSegmentData
		{
			internal Section Section { get; private set; }
			internal double[] Data;
			internal double[] Times;
			int Offset { get; set; }

			internal AsyncPartialSegmentData(double displayFrom, double displayTo, double[] data, double[] times, int firstSample)
			{
				Offset = firstSample;
				Data = data;
				Times = times;

				// The section covers the whole array, hidden samples included; without times it is
				// NaN to NaN and thus invalid.
				double start = double.NaN;
				double end = double.NaN;
                if (Times?.Length > 0)
				{
					start = Times[0];
					end = Times[Times.Length - 1];
				}

                Section = new Section(start, end);

				DisplayFrom = displayFrom;
				DisplayTo = displayTo;
			}

			internal int Count
			{
				// Count comes from the value array, so Times must be at least as long.
				get { return Math.Max(0, Data.Length - Offset); }
			}

			internal double GetData(int index)
			{ return Data[index + Offset]; }

			internal double GetTime(int index)
			{ return Times[index + Offset]; }

			internal double DisplayTo;
			internal double DisplayFrom;
		}
	}
}
