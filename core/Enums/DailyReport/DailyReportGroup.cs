namespace LannoDor.Core.Enums.DailyReport
{
    /// <summary>
    /// The groups the detail of a daily report shows its item sections in.
    /// </summary>
    public enum DailyReportGroup
    {
        Resources,
        SiteActivity,
        Safety
    }
}
