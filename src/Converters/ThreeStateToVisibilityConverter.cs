/*
 * Shows or hides an element by ThreeState, collapsing by default or hiding when UseHidden is set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using LannoDor.Core.Helpers;

namespace LannoDor.Converters;

public class ThreeStateToVisibilityConverter : IValueConverter
{
    public bool UseHidden { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var state = (ThreeState)(value ?? ThreeState.StateOne);
        var invert = (parameter as string)?.Equals("I", StringComparison.InvariantCultureIgnoreCase) ?? false;
        // Without an "I" parameter (any case) StateTwo and StateThree show and StateOne hides;
        // with "I" only StateOne shows. A null value counts as StateOne.
        var visible = (state == ThreeState.StateOne) == invert;

        var hiddenValue = UseHidden ? Visibility.Hidden : Visibility.Collapsed;
        return visible ? Visibility.Visible : hiddenValue;
    }

    public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
