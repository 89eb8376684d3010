namespace LannoDor.Client.Entities.IssueTracking
{
    /// <summary>
    /// A comment on an issue (collection "issue-comments"), with the photos of a completion.
    /// </summary>
    public class IssueComment
    {
        public Guid Id { get; set; }
        public Guid IssueId { get; set; }
        public string Text { get; set; }
        public List<string> PhotoIds { get; set; } = new();
        public string AuthorId { get; set; }
        public string AuthorName { get; set; }
        public DateTimeOffset Date { get; set; }
    }
}
