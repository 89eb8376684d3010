using LannoDor.Core.Enums.Workflow;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Core.ViewModels.Workflows.Groups
{
    /// <summary>
    /// A group of a workflow's details tab, showing its part of Workflow.
    /// </summary>
    public class GroupViewModel
    {
        public GroupViewModel(WorkflowGroup type, string title, WorkflowViewModel workflow, WorkflowDetailViewModel detail)
        {
            Type = type;
            Title = title;
            Workflow = workflow;
            Detail = detail;
        }

        public WorkflowGroup Type { get; }

        public string Title { get; }

        public WorkflowViewModel Workflow { get; }

        /// <summary>
        /// For the group's commands (attachment menu, impact).
        /// </summary>
        public WorkflowDetailViewModel Detail { get; }
    }
}
