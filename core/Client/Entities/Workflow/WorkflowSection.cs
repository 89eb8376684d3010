namespace LannoDor.Client.Entities.Workflow
{
    /// <summary>
    /// The sections of a workflow's details, in their order.
    /// </summary>
    public enum WorkflowSection
    {
        General,
        Description,
        Comments,
        RelatedItems,
        AdditionalInformation
    }
}
