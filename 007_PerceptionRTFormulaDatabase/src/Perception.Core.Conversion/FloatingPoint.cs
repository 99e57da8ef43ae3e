using System;
using System.Globalization;

namespace Perception.Core.Conversion
{
	/// <summary>
	/// Number formatting for display.
	/// </summary>
	public static class FloatingPoint
	{
		/// <summary>
		/// The value with at most the given number of decimals, trailing zeros (and a trailing
		/// decimal separator) removed. The unit is what the caller shows after the number.
		/// </summary>
		public static string ConvertDoubleToStringDecAccTrimmed(double value, int decimals, string unit)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
				return value.ToString(CultureInfo.CurrentCulture);
			string text = Math.Round(value, Math.Max(0, decimals)).ToString("F" + Math.Max(0, decimals), CultureInfo.CurrentCulture);
			string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			if (text.Contains(separator))
			{
				text = text.TrimEnd('0');
				if (text.EndsWith(separator))
					text = text.Substring(0, text.Length - separator.Length);
			}
			return text;
		}
	}
}
