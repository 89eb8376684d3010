using LannoDor.Client.Entities.DailyReport;

namespace LannoDor.Core.Models
{
    /// <summary>
    /// Asks for the notes of a section's item, shown next to the row view it came from.
    /// </summary>
    public class NotesCommandParams
    {
        public Guid Id { get; set; }
        public object OriginatingView { get; set; }
        public DailyReportSection DailyReportSection { get; set; }
    }
}
