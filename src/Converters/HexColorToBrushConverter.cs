using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace LannoDor.Converters
{
    /// <summary>
    /// Turns a colour string ("#RRGGBB", "#AARRGGBB" or a colour name) into a frozen brush; null or
    /// an unreadable colour gives null.
    /// </summary>
    public class HexColorToBrushConverter : IValueConverter
    {
        public static Brush ToBrush(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex))
                return null;

            try
            {
                var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                brush.Freeze();
                return brush;
            }
            catch (Exception e) when (e is FormatException or NotSupportedException)
            {
                return null;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ToBrush(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
