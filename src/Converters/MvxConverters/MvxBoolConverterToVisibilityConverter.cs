using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MvvmCross.Converters;

namespace LannoDor.Converters.MvxConverters;

/// <summary>
///     This is just an adapter converter to change the mvx bool to visiblity to WPF visibility.
///     This one is for simple in or out boolean to visibility convert. If multiple bool converters need to be used then use
///     <see cref="IMultiValueConverter"/> or a differnt type of converter
/// </summary>
public class MvxBoolConverterToVisibilityConverter : IValueConverter
{
    public MvxValueConverter MvxConverter { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Must be set in XAML before any binding runs; otherwise every conversion throws.
        if (MvxConverter == null)
            throw new Exception("MvxConverter must be set");

        // Only an actual true from the inner converter shows the element; false, null or a
        // non-bool collapses it.
        return MvxConverter.Convert(value, targetType, parameter, culture) as bool? == true
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (MvxConverter == null)
            throw new Exception("MvxConverter must be set");

        // Hidden and Collapsed both map back as false.
        return MvxConverter.ConvertBack(value as Visibility? == Visibility.Visible, targetType, parameter, culture);
    }
}
