namespace LannoDor.Client.Entities.DailyReport
{
    /// <summary>
    /// An entry of a daily-report section. ToString gives the row's text.
    /// </summary>
    public abstract class ReportItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Notes { get; set; }
    }
}
