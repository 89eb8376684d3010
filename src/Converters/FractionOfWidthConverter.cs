/*
 * Computes (width + offset) × fraction from a parameter of the form "fraction,offset" and clamps
 * the result at zero. It returns a GridLength when the target expects one and a double otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LannoDor.Converters
{
	public class FractionOfWidthConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var numbers = (parameter as string ?? "1").Split(',');
			// The parts are parsed with the invariant culture, so a dot is the decimal separator.
			// With "0.5,-10" and a width of 300, the result is (300 − 10) × 0.5 = 145.
			double frac = double.Parse(numbers[0], CultureInfo.InvariantCulture);
			double pixelOffset = numbers.Length > 1 ? double.Parse(numbers[1], CultureInfo.InvariantCulture) : 0;
			// Non-double values give 0.
			var v = value is double width ? Math.Max(0.0, (width + pixelOffset) * frac) : 0.0;

			return targetType == typeof(GridLength) ? new GridLength(v) : v;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
