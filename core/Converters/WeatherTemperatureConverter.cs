using System.Globalization;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Combiner;
using MvvmCross.Converters;

namespace LannoDor.Core.Converters
{
    /// <summary>
    /// Formats the temperature with the unit of its unit system.
    /// </summary>
    public class WeatherTemperatureConverter : MvxValueConverter<WeatherUnit, string>
    {
        protected override string Convert(WeatherUnit value, Type targetType, object parameter, CultureInfo culture) =>
            string.Format(culture, "{0:0.#} {1}", value.Value, value.UnitType == UnitType.Imperial ? "°F" : "°C");
    }
}
