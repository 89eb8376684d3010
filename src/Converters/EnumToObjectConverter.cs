/*
 * Tests whether an enum value's name equals the parameter string, ignoring case. It returns
 * PositiveValue on a match and NegativeValue otherwise. For example, Status.Done with the
 * parameter "done" gives PositiveValue.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace LannoDor.Converters
{
	public class EnumToObjectConverter : IValueConverter
	{
		public object? PositiveValue { get; set; }
		public object? NegativeValue { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// With no usable parameter or a null value, the input is returned unchanged rather
			// than either configured object.
			if (parameter is not string comparedEnumValueString || string.IsNullOrWhiteSpace(comparedEnumValueString) || value == null)
			{
				return value;
			}

			// Enum.GetName throws ArgumentException when the value's type is not an enum. It
			// returns null for numbers with no single named member, such as an out-of-range cast,
			// and those values pass through at the next check.
			var valueString = Enum.GetName(value.GetType(), value);

			if (valueString == null)
			{
				return value;
			}

			if (!valueString.Equals(comparedEnumValueString, StringComparison.OrdinalIgnoreCase))
			{
				return NegativeValue!;
			}

			return PositiveValue!;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
