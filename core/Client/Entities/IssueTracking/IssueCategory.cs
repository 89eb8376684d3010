namespace LannoDor.Client.Entities.IssueTracking
{
    /// <summary>
    /// A category of issues of a project (collection "issue-categories").
    /// </summary>
    public class IssueCategory
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        public string Name { get; set; }
    }
}
