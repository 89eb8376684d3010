/*
 * The two tabs of a workflow: its details and its history.
 */
namespace LannoDor.Core.Enums.Workflow
{
    public enum WorkflowTabs
    {
        Details,
        History
    }
}
