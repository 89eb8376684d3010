/*
 * Backs the popup of a workflow pin. Prepare stores the pin, and Initialize loads the pin's
 * workflow through the workflow service and wraps it. Open stays disabled until Workflow is set;
 * it then closes this popup and navigates to the workflow's detail screen. Close only closes.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Models.Workflows;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Workflows;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The popup of a workflow pin on a document: its workflow, and a link opening it.
    /// </summary>
    public class WorkflowPinLinkViewModel : BaseViewModel, IMvxViewModel<WorkflowPinInfo>
    {
        private readonly WorkflowService _workflowService;
        private WorkflowViewModel _workflow;

        public WorkflowPinLinkViewModel(WorkflowService workflowService, IMvxNavigationService navigationService)
        {
            _workflowService = workflowService;
            OpenCommand = new MvxAsyncCommand(async () =>
            {
                await navigationService.Close(this);
                await navigationService.Navigate<WorkflowDetailViewModel, WorkflowViewModel>(Workflow);
            }, () => Workflow != null);
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public WorkflowPinInfo Pin { get; private set; }

        /// <summary>
        /// Null until loaded.
        /// </summary>
        public WorkflowViewModel Workflow
        {
            get => _workflow;
            private set => SetProperty(ref _workflow, value);
        }

        public MvxAsyncCommand OpenCommand { get; }

        public ICommand CloseCommand { get; }

        public void Prepare(WorkflowPinInfo parameter) => Pin = parameter;

        public override async Task Initialize()
        {
            // If GetWorkflow throws, Workflow stays null and Open stays disabled.
            Workflow = new WorkflowViewModel(await _workflowService.GetWorkflow(Pin.WorkflowId));
            // The can-execute check is not re-read on its own, so without this a bound button
            // would keep the disabled state it had before loading.
            OpenCommand.RaiseCanExecuteChanged();
        }
    }
}
