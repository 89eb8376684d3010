/*
 * Levels of an issue's impact, with None lowest and High highest.
 */
namespace LannoDor.Client.Entities.IssueTracking
{
    public enum IssueImpact
    {
        None,
        Low,
        Medium,
        High
    }
}
