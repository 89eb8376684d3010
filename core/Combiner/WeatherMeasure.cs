/*
 * The kinds of weather reading: temperature, wind speed and precipitation.
 */
namespace LannoDor.Core.Combiner
{
    public enum WeatherMeasure
    {
        Temperature,
        WindSpeed,
        Precipitation
    }
}
