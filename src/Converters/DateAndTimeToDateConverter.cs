/*
 * Strips the time of day from a DateTimeOffset or DateTime, returning a DateTime at midnight, and
 * returns null for any other value. ConvertBack passes the value through unchanged.
 */
using System;
using System.Windows.Data;

namespace LannoDor.Converters
{
	public class DateAndTimeToDateConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// 값이 DateTimeOffset으로 들어오는 경우
			if (value is DateTimeOffset offset)
			{
				// DateTimeOffset.Date takes the date in the offset's own clock time without
				// converting to local time.
				return offset.Date;
			}

			// 값이 DateTime으로 들어오는 경우
			else if (value is DateTime time)
			{
				return time.Date;
			}

			else
			{
				return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value;
		}
	}
}
