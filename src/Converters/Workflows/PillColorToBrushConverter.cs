using System;
using System.Globalization;
using System.Windows.Data;
using LannoDor.Core.Helpers;

namespace LannoDor.Converters.Workflows;

/// <summary>
///     Renders an API-supplied colour name (the status-pill colour) as a brush.
///     A single string is the colour name; given more than one value - the name then an explicit hex - both are passed on.
/// </summary>
public class PillColorToBrushConverter : IValueConverter, IMultiValueConverter
{
    /// <summary>
    /// A single binding uses the first brush of the pair and ignores any explicit hex.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        HexColorToBrushConverter.ToBrush(WorkflowVisuals.PillColors(value as string, null).Item1);

    /// <summary>
    /// A multi-binding uses the second brush of the pair; missing or non-string values are passed
    /// on as null.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
        HexColorToBrushConverter.ToBrush(
            WorkflowVisuals.PillColors(values is { Length: > 0 } ? values[0] as string : null,
                values is { Length: > 1 } ? values[1] as string : null).Item2);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
