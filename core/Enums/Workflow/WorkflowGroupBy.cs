namespace LannoDor.Core.Enums.Workflow
{
    /// <summary>
    /// How the workflow list is grouped.
    /// </summary>
    public enum WorkflowGroupBy
    {
        None,
        Status,
        Type,
        Assignee
    }
}
