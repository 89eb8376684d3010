/*
 * Chooses a view margin from two bound values, an edition mode and an editing flag, out of four
 * configurable Thickness properties; MeasureGroups selects the MeasureGroup pair and every other
 * mode the Default pair, with the flag picking the edit variant of that pair. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using LannoDor.Core.Services;

namespace LannoDor.Converters;

public class AnnotationEditionModeToManageLayersViewMarginConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // A null array or any count other than exactly two yields DefaultMargin instead of an
        // index error.
        if (values == null || values.Length != 2)
            return DefaultMargin;

        var editionMode = values[0] as EditionMode?;
        var editing = values[1] as bool?;

        if (editionMode == null || editing == null)
            return DefaultMargin;

        if (editionMode == EditionMode.MeasureGroups) 
            return editing.Value ? MeasureGroupEditMargin : MeasureGroupMargin;

        return editing.Value ? DefaultEditMargin : DefaultMargin;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }


    public Thickness DefaultMargin { get; set; }
    public Thickness DefaultEditMargin { get; set; }
    public Thickness MeasureGroupMargin { get; set; }
    public Thickness MeasureGroupEditMargin { get; set; }
}
