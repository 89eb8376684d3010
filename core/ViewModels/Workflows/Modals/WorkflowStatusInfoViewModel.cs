using MvvmCross.ViewModels;
using LannoDor.Client.Entities.Workflow;
using LannoDor.Core.Helpers;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Core.ViewModels.Workflows.Modals
{
    /// <summary>
    /// A workflow's status, and when and by whom it was last set.
    /// </summary>
    public class WorkflowStatusInfoViewModel : BaseViewModel, IMvxViewModel<WorkflowDetailViewModel>
    {
        public WorkflowViewModel Workflow { get; private set; }

        /// <summary>
        /// Null when the status never changed since the workflow was created.
        /// </summary>
        public WorkflowHistoryItem LastStatusChange { get; private set; }

        public void Prepare(WorkflowDetailViewModel parameter)
        {
            Workflow = parameter.Workflow;
            LastStatusChange = parameter.HistoryItems.Where(h => h.Action == HistoryFieldAction.StatusChanged).MaxBy(h => h.Date);
        }
    }
}
