using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Core.ViewModels.Workflows
{
    /// <summary>
    /// The workflows of one group of the list (one status, type, ...).
    /// </summary>
    public class GroupedWorkflowsViewModel
    {
        public GroupedWorkflowsViewModel(string name, IEnumerable<WorkflowViewModel> workflows)
        {
            Name = name;
            Workflows = workflows.ToList();
        }

        public string Name { get; }

        public IEnumerable<WorkflowViewModel> Workflows { get; }
    }
}
