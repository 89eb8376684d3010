/*
 * ANDs the bound bools; non-bool values are skipped, so an array with no bools gives true, while a
 * null array gives false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace LannoDor.Converters;

public class MultiSourceBoolAndConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var enumerable = values?.OfType<bool>();
        return enumerable?.All(v => v) ?? false;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
        Enumerable.Repeat(value, targetTypes.Length).ToArray();
}
