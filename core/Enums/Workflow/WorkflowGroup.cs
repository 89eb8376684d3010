namespace LannoDor.Core.Enums.Workflow
{
    /// <summary>
    /// The groups of a workflow's details tab.
    /// </summary>
    public enum WorkflowGroup
    {
        General,
        Description,
        Comments,
        RelatedItems,
        AdditionalInformation
    }
}
