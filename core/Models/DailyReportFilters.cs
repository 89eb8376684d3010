namespace LannoDor.Core.Models
{
    /// <summary>
    /// Which days the daily-report list shows: one exact day, or the days after and/or before a
    /// date (bounds excluded). No date set shows every day.
    /// </summary>
    public class DailyReportFilters
    {
        public DateTime? ExactDate { get; set; }
        public DateTime? DateAfter { get; set; }
        public DateTime? DateBefore { get; set; }

        public bool IsEmpty => ExactDate == null && DateAfter == null && DateBefore == null;

        public bool Matches(DateTime date) =>
            ExactDate is { } exact
                ? date.Date == exact.Date
                : (DateAfter == null || date.Date > DateAfter.Value.Date) && (DateBefore == null || date.Date < DateBefore.Value.Date);
    }
}
