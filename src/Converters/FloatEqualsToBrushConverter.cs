using System;
using System.Windows.Data;
using System.Windows.Media;

namespace LannoDor.Converters
{
	/// <summary>
	/// Returns PositiveBrush when the bound float equals the parameter and NegativeBrush otherwise,
	/// including for non-float values.
	/// </summary>
	public class FloatEqualsToBrushConverter : IValueConverter
	{
		public Brush PositiveBrush { get; set; }
		public Brush NegativeBrush { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is not float targetValue)
			{
				return NegativeBrush;
			}

			// The parameter must be a boxed float. A string such as "1.5" written as plain XAML
			// text does not cast, so the comparison is made against 0.
			var comparedValue = parameter as float? ?? default;

			// float.Epsilon is the smallest positive float, so this passes only when the
			// difference is exactly zero.
			if (Math.Abs(targetValue - comparedValue) < float.Epsilon)
			{
				return PositiveBrush;
			}

			return NegativeBrush;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
