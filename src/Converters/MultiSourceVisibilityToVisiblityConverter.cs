/*
 * Gives Visible only when every bound value counts as visible, otherwise Collapsed; an empty array
 * gives Visible because All holds on no items.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using LannoDor.Client;

namespace LannoDor.Converters;

public class MultiSourceVisibilityToVisiblityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var visibility = values?.OfType<Visibility>();
        var boolVisibility = values?.OfType<bool>().Select(val => val ? Visibility.Visible : Visibility.Collapsed);
        // Each entry is also checked on its own, so a null or DependencyProperty.UnsetValue entry
        // collapses the result, while values of other types, such as a string, still count as
        // visible.
        var objVisibility = values?.Select(val =>
            val?.Equals(DependencyProperty.UnsetValue) == false ? Visibility.Visible : Visibility.Collapsed);
        return visibility.Safe().Concat(boolVisibility.Safe()).Concat(objVisibility.Safe()).All(v => v == Visibility.Visible)
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
