using System;
using System.Globalization;
using System.Windows.Data;
using MvvmCross;
using MvvmCross.Localization;
using LannoDor.Core.Helpers;

namespace LannoDor.Converters.Workflows;

/// <summary>
///     Formats the workflow's possible-savings value for display, and, converting back, parses what was typed.
///     The formatting lives in <see cref="WorkflowImpactFormatter"/>; localised texts come from the language source.
///     Not a decimal → empty text; not a number when typed → the input isn't consumed.
/// </summary>
public class WorkflowImpactConverter : IValueConverter
{
    /// <summary>True to format as a currency amount, false to format as a duration.</summary>
    public bool IsCurrency { get; set; }

    /// <summary>
    /// The language binder is resolved on every conversion; values of other types, including null,
    /// give empty text.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is not decimal d
            ? string.Empty
            : WorkflowImpactFormatter.Format(d, IsCurrency, Mvx.IoCProvider.Resolve<IMvxLanguageBinder>().GetText);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        WorkflowImpactFormatter.TryParse(value as string, out var parsed) ? parsed : Binding.DoNothing;
}
