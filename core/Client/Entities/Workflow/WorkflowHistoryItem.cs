/*
 * Records one change of a workflow: when it happened, who made it, the HistoryFieldAction that was
 * done, and the values before and after.
 */
using LannoDor.Core.Helpers;

namespace LannoDor.Client.Entities.Workflow
{
    /// <summary>
    /// One change of a workflow (collection "workflow-history").
    /// </summary>
    public class WorkflowHistoryItem
    {
        public Guid Id { get; set; }
        public Guid WorkflowId { get; set; }
        public DateTime Date { get; set; }
        public string AuthorName { get; set; }
        public HistoryFieldAction Action { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
    }
}
