/*
 * A time span in seconds that decides whether a following span, or block of times, continues it.
 * Start is set only by the constructor and Reset. End can also grow through Continue, which never
 * shrinks it. NotContinuousException signals a refused Continue.
 */
using System;
using System.Linq;

namespace Perception.RTFormulaDatabase.Synchronizer
{
	public class NotContinuousException : Exception
	{
		public NotContinuousException() { }
		public NotContinuousException(string message) : base(message) { }
	};

	/// <summary>
	/// Time span between a start and an end time.
	/// </summary>
	public class Section
	{
		/// <summary>
		/// Creates the section
		/// </summary>
		/// <param name="start">Start time in seconds</param>
		/// <param name="end">End time in seconds</param>
		public Section(double start, double end)
		{
			Start = start;
			End = end;
		}

		/// <summary>
		/// Start time in seconds
		/// </summary>
		public double Start { get; private set; }
		/// <summary>
		/// End time in seconds
		/// </summary>
		public double End { get; private set; }
		/// <summary>
		/// End - Start time in seconds
		/// </summary>
		public double Length { get { return End - Start; } }
		/// <summary>
		/// Converts to string
		/// </summary>
		/// <returns>Section in string representation</returns>
		public override string ToString()
		{
			return string.Format("Section [ Start={0} End={1} Length={2} Valid={3} ]", Start, End, Length, Valid);
		}

		/// <summary>
		/// Indicates whether the section is valid or not.
		/// </summary>
		public bool Valid
		{
			// NaN at either end, or Start after End, makes the section invalid, and an invalid
			// section is never continuous.
			get { return Start <= End && !double.IsNaN(Start) && !double.IsNaN(End); }
		}

		/// <summary>
		/// Concatenates to existing section if next section is continuous
		/// </summary>
		/// <param name="nextSection">Next section</param>
		/// <param name="xstep">Distance in seconds between two time values</param>
		public void Continue(Section nextSection, double xstep)
        {
            Continue(nextSection, xstep, false);
        }

        internal void Continue(Section nextSection, double xstep, bool force)
        {
            // force skips the check; otherwise a next section that is not continuous throws.
            if (!force && !IsContinuous(nextSection, xstep))
                throw new NotContinuousException();

            End = Math.Max(End, nextSection.End);
		}

		/// <summary>
		/// Checks whether next section is continuous
		/// </summary>
		/// <param name="nextSection">Next sections</param>
		/// <param name="xstep">Distance in seconds between two time values</param>
		public bool IsContinuous(Section nextSection, double xstep)
		{
			// Allows up to half a step of jitter past the next expected sample: End 10 and xstep
			// 0.1 accept a next start up to 10.15. Overlapping starts are accepted too.
			return Valid && nextSection != null && nextSection.Valid && nextSection.Start <= End + 1.5 * xstep;
		}

		public bool IsContinuous(double[] timesNewSection)
		{
			if (timesNewSection == null || timesNewSection.Length == 0)
				return false;

			double nextSectionStart = timesNewSection[0];

			// For timed samples, the next first time only has to be strictly after End.
			return Valid && nextSectionStart > End;
		}

		/// <summary>
		/// Resets section data
		/// </summary>
		internal void Reset()
		{
			// NaN bounds make the section invalid, and Continue keeps End at NaN because Math.Max
			// returns NaN.
			Start = double.NaN;
			End = double.NaN;
		}
	}
}
