namespace LannoDor.Client.Entities.IssueTracking
{
    /// <summary>
    /// One change of an issue (collection "issue-history"): its field and the values before and
    /// after, as shown.
    /// </summary>
    public class IssueHistoryEntry
    {
        public Guid Id { get; set; }
        public Guid IssueId { get; set; }
        public IssueHistoryEvent Event { get; set; }
        public string Field { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public string AuthorId { get; set; }
        public string AuthorName { get; set; }
        public DateTimeOffset Date { get; set; }
    }
}
