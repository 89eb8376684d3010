/*
 * Backs the context menu of a workflow pin on a document, whose data arrives as Value through
 * IContextMenuData. Its one command closes the popover, fetches the pin's workflow by id and opens
 * the detail screen with a new WorkflowViewModel wrapping it.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Core.Models.Workflows;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Core.ViewModels.Workflows.Popovers
{
    /// <summary>
    /// The menu of a workflow pin on a document (Value, the pin's data): open its workflow.
    /// </summary>
    public class WorkflowPinMenuViewModel : BaseViewModel, IContextMenuData<WorkflowPinInfo>
    {
        private WorkflowPinInfo _value;

        public WorkflowPinMenuViewModel(WorkflowService workflowService, IMvxNavigationService navigationService)
        {
            OpenWorkflowCommand = new MvxAsyncCommand(async () =>
            {
                await navigationService.Close(this);
                // The command starts from the pin's WorkflowId, so the full workflow is fetched
                // before the detail screen can be given it.
                var workflow = await workflowService.GetWorkflow(Value.WorkflowId);
                await navigationService.Navigate<WorkflowDetailViewModel, WorkflowViewModel>(new WorkflowViewModel(workflow));
            });
        }

        public WorkflowPinInfo Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public ICommand OpenWorkflowCommand { get; }
    }
}
