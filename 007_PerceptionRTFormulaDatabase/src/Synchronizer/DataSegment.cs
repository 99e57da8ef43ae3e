/*
 * Stores equally spaced samples of a continuous channel as a chain of appended arrays. AddData
 * hides the leading samples of a new block that overlap data already held, so Count, the indexer,
 * Samples and CopySamples see one gap-free sequence. The section runs from the first block's start
 * to the last block's end, and the display range is merged over all blocks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Perception.Win32;

namespace Perception.RTFormulaDatabase.Synchronizer
{
	class DataNotConsecutiveException : Exception
	{
		internal DataNotConsecutiveException()
		{
		}
	}

	/// <summary>
	/// Stores data as set of data points equally distributed over a time span.
	/// </summary>
	public class DataSegment
	{
		/// <summary>
		/// Merges all blocks' display bounds in the direction set by the first block. Forward
		/// ranges widen to the smallest From and the largest To; backward ranges (From above To)
		/// widen to the largest From and the smallest To. An empty segment gives 0 to 0.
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

		List<PartialSegmentData> m_Data = new List<PartialSegmentData>();
		private int m_Count;
		/// <summary>
		/// offset must lie between 0 and Count; the whole sequence is built into an array before
		/// copying.
		/// </summary>
		public double[] CopySamples(int offset)
		{
			var numberOfSamples = m_Count - offset;
			var Samples = new double[numberOfSamples];

			Array.Copy(this.Samples.ToArray(), offset, Samples, 0, numberOfSamples);

			return Samples;
		}
		public double[] CopySamples(int offset, int count)
		{
			// The count is clamped to what remains after offset: Count 10, offset 8 and count 5
			// copy 2 samples, and nothing left gives null.
			count = Math.Min(count, m_Count - offset);
			if (count <= 0)
				return null;

			var Samples = new double[count];
			Array.Copy(this.Samples.ToArray(), offset, Samples, 0, count);

			return Samples;
		}

		public Section Section
		{
			get
			{
				if (m_Data.Count > 0)
					return new Section(m_Data.First().Section.Start, m_Data.Last().Section.End);

				// An empty segment reports Start MaxValue and End MinValue, which Section.Valid
				// treats as invalid.
				return new Section(double.MaxValue, double.MinValue);
			}
		}

		double m_Xstep;

		public IEnumerable<double> Samples
		{
			get
			{
				foreach (PartialSegmentData segment in m_Data)
				{
					for (int i = 0; i < segment.Count; ++i)
						yield return segment[i];
				}
			}
		}

		internal int Count
		{
			get { return m_Count; }
		}

		internal DataSegment(double start, double displayFrom, double displayTo, double[] data, double xstep)
		{
			m_Xstep = xstep;
			AddData(start, xstep, displayFrom, displayTo, data);
		}

		internal bool Valid
		{
			get { return Section.Valid; }
		}

		internal double XStep
		{
			get
			{
				// Derived from the covered span and the kept sample count, not from the step
				// passed in.
				return Section.Length / Count;
			}
		}


		internal void AddData(double start, double xstep, double displayFrom, double displayTo, double[] data)
		{
			int offset = GetOffset(start);

			if (offset < 0)
			{
				percLib32.PERC_ASSERT_FAILURE_MSG("DataSegment: trying to add data which is not consecutive, offset=" + offset);
				offset = 0;
			}

			// m_Count adds only the samples that are not hidden, so it matches the sum of the
			// blocks' Count.
			m_Count += data.Length - offset;
			m_Data.Add(new PartialSegmentData(start, xstep, displayFrom, displayTo, data, offset));
		}

		internal bool IsContinuous(Section newSection, double xstep)
		{
			if (m_Data.Count == 0)
				return false;

            // Needs the same step within 1e-12 and a new start at most 1.5 steps after the last
            // block's end.
            return Math.Abs(xstep - m_Xstep) < 1E-12 && m_Data.Last().Section.IsContinuous(newSection, xstep);
		}

		internal double this[int index]
		{
			get
			{
				foreach (PartialSegmentData data in m_Data)
				{
					// if index is within the array range, return it, otherwise jump to next array
					if (index < data.Count)
						return data[index];

					// Subtracts each block's size in turn: with blocks of 5 and 3 samples, index 6
					// maps to index 1 of the second block.
					index -= data.Count;
				}

				throw new IndexOutOfRangeException();
			}
		}

		int GetOffset(double startOfNewSection)
		{
			if (m_Data.Count == 0)
				return 0;

			// Samples to skip are the span from the new start to the last end (already one step past
			// the last sample), in steps, truncated. End 10, step 1 and new start 9 give (10 − 9) / 1 = 1.
			double overlapingCount = Math.Max(0, m_Data.Last().Section.End - startOfNewSection) / m_Xstep;
			return (int)overlapingCount;
		}

		/// <summary>
		/// One appended array plus the number of leading samples hidden by the overlap; its section
		/// starts after the hidden samples.
		/// </summary>
		class PartialSegmentData
		{
			internal Section Section { get; private set; }
			internal double[] Data;
			int Offset { get; set; }

			internal PartialSegmentData(double start, double xstep, double displayFrom, double displayTo, double[] data, int firstSample)
			{
				Offset = firstSample;
				Data = data;
				Section = new Section(start + (firstSample*xstep), start + (data.Length*xstep));

				DisplayFrom = displayFrom;
				DisplayTo = displayTo;
			}

			internal double this[int index]
			{
				get { return Data[index + Offset]; }
			}

			internal int Count
			{
				// An offset larger than the array makes the block empty rather than negative.
				get { return Math.Max(0, Data.Length - Offset); }
			}

			internal double DisplayTo;
			internal double DisplayFrom;
		}
	}

}
