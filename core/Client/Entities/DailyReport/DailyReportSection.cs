namespace LannoDor.Client.Entities.DailyReport
{
    /// <summary>
    /// The sections of a daily report; flags, so a report can mark several sections "none".
    /// </summary>
    [Flags]
    public enum DailyReportSection
    {
        None = 0,
        Workforce = 1,
        Equipment = 2,
        Deliveries = 4,
        Visitors = 8,
        Observations = 16,
        HealthSafety = 32,
        Weather = 64,
        Notes = 128
    }
}
