/*
 * Formats a weather reading from two bound values, the unit type first and the numeric value
 * second. They are packed into a WeatherUnit, with missing or mistyped inputs becoming 0, and
 * passed to an MvvmCross converter chosen by Measure. Any measure other than wind speed or
 * precipitation falls back to temperature, and a null converter result is returned as null.
 */
using System.Globalization;
using System.Windows.Data;
using MvvmCross.Converters;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Combiner;
using LannoDor.Core.Converters;

namespace LannoDor.Converters.DailyReports;
public class WeatherMeasureConverter : IMultiValueConverter
{
    public WeatherMeasure Measure { get; set; }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var weatherUnit = new WeatherUnit
        {
            UnitType = values is { Length: > 0 } && values[0] is UnitType unitType ? unitType : 0,
            Value = values is { Length: > 1 } && values[1] is double value ? value : 0
        };

        return CreateConverter().Convert(weatherUnit, typeof(string), parameter, culture)?.ToString();
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        => throw new NotSupportedException();

    private IMvxValueConverter CreateConverter() => Measure switch
    {
        WeatherMeasure.WindSpeed => new WeatherWindSpeedConverter(),
        WeatherMeasure.Precipitation => new WeatherPrecipitationConverter(),
        _ => new WeatherTemperatureConverter()
    };
}
