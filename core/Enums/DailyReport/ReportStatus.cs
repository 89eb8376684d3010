namespace LannoDor.Core.Enums.DailyReport
{
    /// <summary>
    /// Draft and Rejected reports can be edited and submitted; a Submitted one is approved or
    /// rejected.
    /// </summary>
    public enum ReportStatus
    {
        Draft,
        Submitted,
        Approved,
        Rejected
    }
}
