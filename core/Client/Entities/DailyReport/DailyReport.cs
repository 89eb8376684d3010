using LannoDor.Core.Enums.DailyReport;
using LannoDor.Client.Entities.Annotations;
using Newtonsoft.Json;

namespace LannoDor.Client.Entities.DailyReport
{
    /// <summary>
    /// A project's report of one day on site, stored in the service's "daily-reports" collection.
    /// </summary>
    public class DailyReport
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        public DateTime Date { get; set; }
        public ReportStatus Status { get; set; }
        public string ReviewComment { get; set; }
        public List<WorkforceItem> Workforce { get; set; } = new();
        public List<EquipmentItem> Equipment { get; set; } = new();
        public List<DeliveryItem> Deliveries { get; set; } = new();
        public List<VisitorItem> Visitors { get; set; } = new();
        public List<ObservationItem> Observations { get; set; } = new();
        public List<HealthSafetyItem> HealthSafety { get; set; } = new();
        public UnitType WeatherUnits { get; set; }
        public List<WeatherReading> Weather { get; set; } = new();
        public string Notes { get; set; }
        /// <summary>
        /// The sections marked as having nothing to report.
        /// </summary>
        public DailyReportSection NoneSections { get; set; }
        public Dictionary<DailyReportSection, string> Comments { get; set; } = new();

        /// <summary>
        /// A deep copy, to edit without touching this one.
        /// </summary>
        public DailyReport Clone() => JsonConvert.DeserializeObject<DailyReport>(JsonConvert.SerializeObject(this));
    }
}
