using MvvmCross;
using MvvmCross.Localization;
using System;
using System.Globalization;
using System.Windows.Data;

namespace LannoDor.Converters;

/// <summary>
///     Try casting the value to strin and if that fails, try to evalutate as a language token.
///     If that too fails, return empty string
/// </summary>
public class WithFallbackToStringConverter : IValueConverter
{
    protected readonly IMvxLanguageBinder Language;

    /// <summary>
    /// The language binder is resolved once per converter instance, so the IoC registration must
    /// exist before XAML creates it.
    /// </summary>
    public WithFallbackToStringConverter() => Language = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();

    public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var fromValue = value as string;
        var fromTerm = parameter as string;
        // Only a string value is passed through; any other non-null type falls back to the
        // parameter just like null does.
        if (fromValue == null)
        {
            // The parameter is a language token looked up in the binder, not literal text.
            if (!string.IsNullOrEmpty(fromTerm))
                return Language.GetText(fromTerm);

            return string.Empty;
        }

        return fromValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
