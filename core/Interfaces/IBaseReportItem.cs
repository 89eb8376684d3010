namespace LannoDor.Core.Interfaces
{
    /// <summary>
    /// A row of a daily-report section; its section control makes it read-only with the section.
    /// </summary>
    public interface IBaseReportItem
    {
        Guid Id { get; }
        bool IsReadOnly { get; set; }
    }
}
