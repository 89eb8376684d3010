/*
 * The key that issues are sorted by: their number or their due date.
 */
namespace LannoDor.Client.Entities.IssueTracking
{
    public enum IssueSortMethod
    {
        Number,
        DueDate
    }
}
