namespace LannoDor.Client.Entities.Workflow
{
    /// <summary>
    /// Something the workflow refers to, e.g. a document or an issue.
    /// </summary>
    public class WorkflowRelatedItem
    {
        public string Kind { get; set; }
        public string Name { get; set; }
    }
}
