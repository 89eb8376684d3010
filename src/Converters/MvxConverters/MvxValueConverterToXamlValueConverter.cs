using System.Globalization;
using System.Windows.Data;
using MvvmCross.Converters;

namespace LannoDor.Converters.MvxConverters;

/// <summary>
/// Lets a WPF binding use an MvvmCross converter, set in XAML as MvxConverter.
/// </summary>
public class MvxValueConverterToXamlValueConverter : IValueConverter
{
    public IMvxValueConverter MvxConverter { get; set; }

    public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        MvxConverter.Convert(value, targetType, parameter, culture);

    public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        MvxConverter.ConvertBack(value, targetType, parameter, culture);
}
