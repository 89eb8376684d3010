namespace LannoDor.Client.Entities.DailyReport
{
    /// <summary>
    /// The weather at one time of the report's day, in the report's units.
    /// </summary>
    public class WeatherReading
    {
        public DateTime Time { get; set; }
        public string Conditions { get; set; }
        public double Temperature { get; set; }
        public double WindSpeed { get; set; }
        public double Precipitation { get; set; }
    }
}
