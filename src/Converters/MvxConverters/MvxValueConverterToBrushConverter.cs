/*
 * Adapts an MvvmCross converter that produces System.Drawing colors for WPF bindings by turning
 * its result into a brush with ToBrush. On the way back it turns a SolidColorBrush into a color
 * before calling ConvertBack. A result that is not a color yields null, and MvxValueConverter must
 * be set before use.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using MvvmCross.Converters;
using LannoDor.Extensions;

namespace LannoDor.Converters.MvxConverters;
public class MvxValueConverterToBrushConverter : IValueConverter
{
    public MvxValueConverter MvxValueConverter { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var color = MvxValueConverter.Convert(value, targetType, parameter, culture) as System.Drawing.Color?;

        if (color == null)
            return null;

        return color.Value.ToBrush();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return MvxValueConverter.ConvertBack((value as SolidColorBrush)?.ToColor(), targetType, parameter, culture);
    }
}
