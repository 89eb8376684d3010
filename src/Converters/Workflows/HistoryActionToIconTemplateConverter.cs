using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using LannoDor.Core.Combiner;
using LannoDor.Core.Helpers;
using LannoDor.Helpers;

namespace LannoDor.Converters.Workflows;

public class HistoryActionToIconTemplateConverter : IValueConverter
{
    /// <summary>True to look up by the entity (the thing the action is about) rather than the action itself.</summary>
    public bool UseField { get; set; }

    /// <summary>
    /// Anything other than a HistoryFieldAction gives null, so no icon is shown.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is not HistoryFieldAction action
            ? null
            : ResourceLookup.FindIcon(
                UseField ? WorkflowVisuals.HistoryEntityIconName(action) : WorkflowVisuals.HistoryActionIconName(action), null);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
