/*
 * One comment on a workflow: who wrote it, when, and its text.
 */
namespace LannoDor.Client.Entities.Workflow
{
    public class WorkflowComment
    {
        public string AuthorName { get; set; }
        public DateTime Date { get; set; }
        public string Text { get; set; }
    }
}
