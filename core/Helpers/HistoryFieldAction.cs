namespace LannoDor.Core.Helpers
{
    /// <summary>
    /// What a workflow history item records.
    /// </summary>
    public enum HistoryFieldAction
    {
        Created,
        StatusChanged,
        AssigneeChanged,
        DueDateChanged,
        CommentAdded,
        FileAdded,
        FileRemoved,
        ReferenceNumberChanged,
        ImpactChanged
    }
}
