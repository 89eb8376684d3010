namespace LannoDor.Client.Entities.Workflow
{
    /// <summary>
    /// A named value of the workflow's additional information.
    /// </summary>
    public class WorkflowField
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
