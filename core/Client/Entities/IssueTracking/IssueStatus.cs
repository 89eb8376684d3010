namespace LannoDor.Client.Entities.IssueTracking
{
    /// <summary>
    /// New until the assignee completes it; closed once the completion is accepted.
    /// </summary>
    public enum IssueStatus
    {
        New,
        Completed,
        Closed
    }
}
