namespace LannoDor.Client.Entities.Workflow
{
    /// <summary>
    /// A file attached to a workflow, stored under /api/files/{FileId}.
    /// </summary>
    public class WorkflowAttachment
    {
        public string FileId { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
    }
}
