/*
 * Maps a bound double to one of two widths; only values above WidthTheshold get LargeWidth, so 20
 * gives 15 and 20.5 gives 24.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LannoDor.Converters;

public class MeasureGroupElipseWidthConverter : IValueConverter
{
    public const double LargeWidth = 24;
    public const double SmallWidth = 15;

    public const double WidthTheshold = 20;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        (value as double?).GetValueOrDefault() > WidthTheshold ? LargeWidth : SmallWidth;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
