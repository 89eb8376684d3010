using System.Collections;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Enums.DailyReport;

namespace LannoDor.Core.Extensions
{
    public static class DailyReportSectionExtensions
    {
        /// <summary>
        /// The item sections, in the order the report shows them.
        /// </summary>
        public static readonly DailyReportSection[] ItemSections =
        {
            DailyReportSection.Workforce, DailyReportSection.Equipment, DailyReportSection.Deliveries,
            DailyReportSection.Visitors, DailyReportSection.Observations, DailyReportSection.HealthSafety
        };

        /// <summary>
        /// The group that shows the section; null for weather and notes, which are in no group.
        /// </summary>
        public static DailyReportGroup? ToDailyReportGroup(this DailyReportSection section) => section switch
        {
            DailyReportSection.Workforce or DailyReportSection.Equipment => DailyReportGroup.Resources,
            DailyReportSection.Deliveries or DailyReportSection.Visitors => DailyReportGroup.SiteActivity,
            DailyReportSection.Observations or DailyReportSection.HealthSafety => DailyReportGroup.Safety,
            _ => null
        };

        /// <summary>
        /// The report's list of the section's items; null for a section that holds no items.
        /// </summary>
        public static IList Items(this DailyReport report, DailyReportSection section) => section switch
        {
            DailyReportSection.Workforce => report.Workforce,
            DailyReportSection.Equipment => report.Equipment,
            DailyReportSection.Deliveries => report.Deliveries,
            DailyReportSection.Visitors => report.Visitors,
            DailyReportSection.Observations => report.Observations,
            DailyReportSection.HealthSafety => report.HealthSafety,
            _ => null
        };

        public static ReportItem CreateItem(this DailyReportSection section) => section switch
        {
            DailyReportSection.Workforce => new WorkforceItem(),
            DailyReportSection.Equipment => new EquipmentItem(),
            DailyReportSection.Deliveries => new DeliveryItem(),
            DailyReportSection.Visitors => new VisitorItem(),
            DailyReportSection.Observations => new ObservationItem(),
            DailyReportSection.HealthSafety => new HealthSafetyItem(),
            _ => throw new ArgumentOutOfRangeException(nameof(section))
        };
    }
}
