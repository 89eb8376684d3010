/*
 * Combines several bound values into one Visibility that is Visible when at least one source is
 * showing; conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using LannoDor.Client;

namespace LannoDor.Converters;

public class MultiSourceAnyVisibleToVisiblityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var visibility = values?.OfType<Visibility>();
        // Bools count as Visible when true; values of any other type are ignored, so an array
        // holding neither gives Collapsed.
        var boolVisibility = values?.OfType<bool>().Select(val => val ? Visibility.Visible : Visibility.Collapsed);
        return visibility.Safe().Concat(boolVisibility.Safe()).Any(v => v == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
