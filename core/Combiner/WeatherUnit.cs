using LannoDor.Client.Entities.Annotations;

namespace LannoDor.Core.Combiner
{
    /// <summary>
    /// A weather reading with the unit system it is in.
    /// </summary>
    public class WeatherUnit
    {
        public UnitType UnitType { get; set; }
        public double Value { get; set; }
    }
}
