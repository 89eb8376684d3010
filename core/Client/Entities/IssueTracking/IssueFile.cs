namespace LannoDor.Client.Entities.IssueTracking
{
    /// <summary>
    /// A file attached to an issue, stored in the service's files.
    /// </summary>
    public class IssueFile
    {
        public string FileId { get; set; }
        public string Name { get; set; }
    }
}
