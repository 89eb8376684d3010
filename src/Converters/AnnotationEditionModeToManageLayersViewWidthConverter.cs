/*
 * Selects a view width from an edition mode and an editing flag supplied by a multi-binding,
 * choosing among four configurable widths; for example MeasureGroups while editing returns
 * MeasureGroupEditWidth, and any other mode while not editing returns DefaultWidth. Converting
 * back is unsupported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LannoDor.Core.Services;

namespace LannoDor.Converters;

public class AnnotationEditionModeToManageLayersViewWidthConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null || values.Length != 2)
            return DefaultWidth;

        var editionMode = values[0] as EditionMode?;
        var editing = values[1] as bool?;

        // A null or a value of the wrong type in either slot falls back to DefaultWidth.
        if (editionMode == null || editing == null)
            return DefaultWidth;

        if (editionMode == EditionMode.MeasureGroups)
            return editing.Value ? MeasureGroupEditWidth : MeasureGroupWidth;

        return editing.Value ? DefaultEditWidth : DefaultWidth;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public double DefaultWidth { get; set; }
    public double DefaultEditWidth { get; set; }
    public double MeasureGroupWidth { get; set; }
    public double MeasureGroupEditWidth { get; set; }
}
