/*
 * Whether issues are listed in ascending or descending order of the sort key.
 */
namespace LannoDor.Client.Entities.IssueTracking
{
    public enum IssueSortDirection
    {
        Ascending,
        Descending
    }
}
