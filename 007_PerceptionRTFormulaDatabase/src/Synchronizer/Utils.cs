/*
 * Numeric helpers for the synchronizer: clamping a value into a range and snapping a time onto a
 * sample grid.
 */
namespace Perception.RTFormulaDatabase.Synchronizer
{
    internal class Utils
    {
        internal static double Limit(double minVal, double maxVal, double inputValue)
        {
            if (inputValue > maxVal)
                return maxVal;
            else if (inputValue < minVal)
                return minVal;

            return inputValue;
        }

        internal static void Limit(double minVal, double maxVal, ref NumericalOutputVariable val)
        {
            if (val != null)
                val.Value = Utils.Limit(minVal, maxVal, val.Value);
        }

        /// <summary>
        /// Returns a sample value on the closest value to the interval start value, which is defined by <xstep>
        /// </summary>
        /// <param name="timeValue">Time value in seconds</param>
        internal static double SnapToSample(double timeValue, double xstep)
        {
            // Adds half a step, then truncates. Example: 0.237 with step 0.01 gives 23.7 + 0.5 =
            // 24.2, truncated to 24, so 0.24.
            return (long)(((timeValue) / xstep) + 0.5) * xstep;
        }
    }
}
