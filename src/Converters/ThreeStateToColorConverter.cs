/*
 * Returns one of three configurable brushes for a ThreeState value; a brush left unset comes back
 * as null, and conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using LannoDor.Core.Helpers;

namespace LannoDor.Converters;

public class ThreeStateToColorConverter : IValueConverter
{
    public SolidColorBrush? StateOneColor { get; set; }

    public SolidColorBrush? StateTwoColor { get; set; }

    public SolidColorBrush? StateThreeColor { get; set; }

    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null value is treated as StateOne, so it gets StateOneColor.
        var state = (ThreeState)(value ?? ThreeState.StateOne);
        switch (state)
        {
            case ThreeState.StateOne:
                return StateOneColor;
            case ThreeState.StateTwo:
                return StateTwoColor;
            case ThreeState.StateThree:
                return StateThreeColor;
            default:
                // Reached for any value other than the three handled states.
                throw new ArgumentOutOfRangeException();
        }
    }

    public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
