/*
 * Levels of an issue's priority, with None lowest and High highest.
 */
namespace LannoDor.Client.Entities.IssueTracking
{
    public enum IssuePriority
    {
        None,
        Low,
        Medium,
        High
    }
}
