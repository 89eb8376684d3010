/*
 * Maps a bool to Visibility, one-way. The parameter "I" in any letter case inverts the input, and
 * UseHidden picks Hidden instead of Collapsed for the non-visible case.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LannoDor.Converters
{
	public class BoolToVisibilityConverter : IValueConverter
	{
		public bool UseHidden { get; set; }

		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null or non-bool values count as false, so they collapse normally but become Visible
			// when "I" is passed.
			var b = value as bool? ?? false;
			var inverse = (parameter as string)?.Equals("I", StringComparison.InvariantCultureIgnoreCase) == true;
			var falseValue = UseHidden ? Visibility.Hidden : Visibility.Collapsed;

			return (inverse ? !b : b) ? Visibility.Visible : falseValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
