/*
 * Kinds of change kept in an issue's history: a change to a field other than the status, or a
 * change of status.
 */
namespace LannoDor.Client.Entities.IssueTracking
{
    public enum IssueHistoryEvent
    {
        /// <summary>
        /// A field other than the status changed.
        /// </summary>
        FieldChanged,
        /// <summary>
        /// Each of these values names the status the issue changed to.
        /// </summary>
        IssueStatusChangedToNew,
        IssueStatusChangedToCompleted,
        IssueStatusChangedToFixed,
        IssueStatusChangedToReturned,
        IssueStatusChangedToInreview,
        IssueStatusChangedToRejected,
        IssueStatusChangedToUnresolved,
        IssueStatusChangedToReassigned,
        IssueStatusChangedToWithdrawn,
        IssueStatusChangedToClosed,
        IssueStatusChangedToReviewed
    }
}
