/*
 * Wraps one report as a list row, exposing its date and status and a localized label for the
 * status.
 */
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Enums.DailyReport;

namespace LannoDor.Core.ViewModels.DailyReports.Entities
{
    /// <summary>
    /// A row of the report list.
    /// </summary>
    public class DailyReportViewModel
    {
        public DailyReportViewModel(DailyReport report) => Report = report;

        public DailyReport Report { get; }

        public DateTime Date => Report.Date;

        public ReportStatus Status => Report.Status;

        /// <summary>
        /// The key is a fixed prefix plus the status enum member's name in lowercase;
        /// ResourceManager returns null when no resource has that key.
        /// </summary>
        public string StatusText => Strings.ResourceManager.GetString("daily_report_status_" + Status.ToString().ToLowerInvariant(), Strings.Culture);
    }
}
