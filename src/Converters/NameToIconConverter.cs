using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LannoDor.Converters
{
    /// <summary>
    /// An icon name to the application resource of that name (for a text target, the glyph text
    /// it holds); null when there is none.
    /// </summary>
    public class NameToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var icon = value is string { Length: > 0 } name ? Application.Current?.TryFindResource(name) : null;
            return targetType == typeof(string) ? icon as string : icon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
