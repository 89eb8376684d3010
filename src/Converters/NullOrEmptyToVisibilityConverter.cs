/*
 * Turns whether a bound value has content into a Visibility; Inverted swaps which case shows, and
 * UseHidden hides with Hidden, which keeps layout space, instead of Collapsed.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace LannoDor.Converters;

public class NullOrEmptyToVisibilityConverter : IValueConverter
{
    public bool Inverted { get; set; }

    public bool UseHidden { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var hasContent = GetHasContent(value);

        var hiddenValue = UseHidden ? Visibility.Hidden : Visibility.Collapsed;

        if (Inverted)
            return hasContent ? hiddenValue : Visibility.Visible;

        return hasContent ? Visibility.Visible : hiddenValue;
    }

    private bool GetHasContent(object value)
    {
        // A whitespace-only string counts as content.
        if (value is string text)
            return !string.IsNullOrEmpty(text);

        if (value is IEnumerable enumerable)
            return enumerable.OfType<object>().Any();

        return value != null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
