/*
 * Holds one week's rows, keyed by the Monday that WeekStartOf computes.
 */
namespace LannoDor.Core.ViewModels.DailyReports.Entities
{
    /// <summary>
    /// The reports of a week, Monday to Sunday.
    /// </summary>
    public class DailyReportWeekGroupViewModel
    {
        public DailyReportWeekGroupViewModel(DateTime weekStart, List<DailyReportViewModel> dailyReports)
        {
            WeekStart = weekStart;
            DailyReports = dailyReports;
        }

        public DateTime WeekStart { get; }

        public DateTime WeekEnd => WeekStart.AddDays(6);

        public List<DailyReportViewModel> DailyReports { get; }

        /// <summary>
        /// Steps back to Monday after dropping the time of day. A Wednesday gives (3 + 6) % 7 = 2
        /// days back, a Sunday gives 6 and a Monday gives 0.
        /// </summary>
        public static DateTime WeekStartOf(DateTime date) => date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
    }
}
