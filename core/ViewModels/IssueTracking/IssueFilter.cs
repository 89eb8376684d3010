using LannoDor.Client.Entities.IssueTracking;

namespace LannoDor.Core.ViewModels.IssueTracking
{
    /// <summary>
    /// What the issues list shows: every condition set must hold; an empty set doesn't filter.
    /// At first only open issues (new or completed) show.
    /// </summary>
    public class IssueFilter
    {
        public event EventHandler Changed;

        public HashSet<IssueStatus> Statuses { get; } = new() { IssueStatus.New, IssueStatus.Completed };
        public HashSet<Guid> TypeIds { get; } = new();
        public HashSet<Guid> CategoryIds { get; } = new();
        public HashSet<string> AssigneeIds { get; } = new();
        public bool OnlyOverdue { get; set; }
        /// <summary>
        /// Only the issues placed on this document (the source); all when null.
        /// </summary>
        public Guid? DocumentId { get; set; }

        public bool Matches(Issue issue) =>
            (Statuses.Count == 0 || Statuses.Contains(issue.Status)) &&
            (TypeIds.Count == 0 || issue.TypeId is { } typeId && TypeIds.Contains(typeId)) &&
            (CategoryIds.Count == 0 || issue.CategoryId is { } categoryId && CategoryIds.Contains(categoryId)) &&
            (AssigneeIds.Count == 0 || issue.AssigneeId != null && AssigneeIds.Contains(issue.AssigneeId)) &&
            (!OnlyOverdue || issue.IsOverdue) &&
            (DocumentId == null || issue.Location?.DocumentId == DocumentId);

        public void Reset()
        {
            Statuses.Clear();
            Statuses.UnionWith(new[] { IssueStatus.New, IssueStatus.Completed });
            TypeIds.Clear();
            CategoryIds.Clear();
            AssigneeIds.Clear();
            OnlyOverdue = false;
            DocumentId = null;
            RaiseChanged();
        }

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }
}
