/*
 * Picks PositiveBrush for true and NegativeBrush for false, one-way. The parameter "I" in any
 * letter case swaps the two brushes.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace LannoDor.Converters
{
	public class BooleanToBrushConverter : IValueConverter
	{
		public Brush PositiveBrush { get; set; }
		public Brush NegativeBrush { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Null or non-bool values are treated as false, giving NegativeBrush, or PositiveBrush
			// when inverted.
			var b = value as bool? ?? false;
			var inverse = (parameter as string)?.Equals("I", StringComparison.InvariantCultureIgnoreCase) == true;

			return inverse ? b ? NegativeBrush : PositiveBrush :
				b ? PositiveBrush : NegativeBrush;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

	}
}
