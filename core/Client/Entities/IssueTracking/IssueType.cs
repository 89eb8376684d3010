namespace LannoDor.Client.Entities.IssueTracking
{
    /// <summary>
    /// A type of issue of a project (collection "issue-types"); its acronym marks the issue's badge.
    /// </summary>
    public class IssueType
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        public string Name { get; set; }
        public string Acronym { get; set; }
    }
}
