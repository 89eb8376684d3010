namespace LannoDor.Client.Entities.IssueTracking
{
    /// <summary>
    /// Someone an issue can be assigned to: an account of the service.
    /// </summary>
    public class IssueAssignee
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
