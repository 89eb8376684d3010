namespace LannoDor.Client.Entities.IssueTracking
{
    /// <summary>
    /// A field a project adds to its issues, with the values it offers (collection "issue-custom-fields").
    /// </summary>
    public class IssueCustomField
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        public string Name { get; set; }
        public List<string> Options { get; set; } = new();
    }
}
