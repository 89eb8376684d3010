using LannoDor.Client.Entities.IssueTracking;

namespace LannoDor.Core.Models
{
    /// <summary>
    /// The issues to export, with the names their ids stand for.
    /// </summary>
    public record IssueExportRequest(IReadOnlyList<Issue> Issues, IssueLookups Lookups);
}
