/*
 * Picks a view height from a bound edition mode: MeasureGroupHeight for MeasureGroups and
 * DefaultHeight otherwise; ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LannoDor.Core.Services;

namespace LannoDor.Converters;

public class AnnotationEditionModeToManageLayersViewHeightConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The as-cast gives null for a null or non-EditionMode value, which then falls back to
        // DefaultHeight.
        var editionMode = value as EditionMode?;
        if (editionMode == null)
            return DefaultHeight;

        if (editionMode == EditionMode.MeasureGroups)
            return MeasureGroupHeight;

        return DefaultHeight;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public double DefaultHeight { get; set; }
    public double MeasureGroupHeight { get; set; }
}
