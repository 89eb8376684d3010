using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Models;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// Daily reports and their rules. A refused change throws InvalidOperationException whose
    /// message is the key of the text that tells why.
    /// </summary>
    public interface IDailyReportService
    {
        /// <summary>
        /// The project's reports that pass the filters, from the service, or those stored locally
        /// when the service can't be reached.
        /// </summary>
        Task<List<DailyReport>> GetReports(Guid projectId, DailyReportFilters filters = null);

        /// <summary>
        /// A new draft for the day, with the weather readings of the day's times to fill in.
        /// </summary>
        Task<DailyReport> Create(Guid projectId, DateTime date);

        /// <summary>
        /// Refused for a submitted or approved report, and when a visitor leaves before arriving.
        /// A delivery with no time gets the default time.
        /// </summary>
        Task<DailyReport> Save(DailyReport report);

        Task Delete(DailyReport report);

        /// <summary>
        /// Sends a draft or rejected report for review.
        /// </summary>
        Task<DailyReport> Submit(DailyReport report);

        /// <summary>
        /// Approves or rejects a submitted report; a rejection needs a comment.
        /// </summary>
        Task<DailyReport> Review(DailyReport report, bool approve, string comment);
    }
}
