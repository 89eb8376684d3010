/*
 * A popover menu over a workflow's details screen, which is handed in by Prepare. The reference
 * number and attach files items close the popover, then run the matching command of the details
 * screen if it can execute. Refresh closes the popover and reloads that screen's history.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Workflows.Popovers
{
    /// <summary>
    /// The workflow details' menu: reference number, attach files, refresh.
    /// </summary>
    public class WorkflowDetailMenuViewModel : BaseViewModel, IMvxViewModel<WorkflowDetailViewModel>
    {
        private readonly IMvxNavigationService _navigationService;
        private WorkflowDetailViewModel _detail;

        public WorkflowDetailMenuViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            ReferenceNumberCommand = new MvxAsyncCommand(() => CloseAndRun(_detail.EditReferenceNumberCommand));
            AttachFilesCommand = new MvxAsyncCommand(() => CloseAndRun(_detail.AttachFilesCommand));
            RefreshCommand = new MvxAsyncCommand(async () =>
            {
                await _navigationService.Close(this);
                await _detail.LoadHistory();
            });
        }

        public ICommand ReferenceNumberCommand { get; }

        public ICommand AttachFilesCommand { get; }

        public ICommand RefreshCommand { get; }

        public void Prepare(WorkflowDetailViewModel parameter) => _detail = parameter;

        private async Task CloseAndRun(ICommand command)
        {
            await _navigationService.Close(this);
            // Runs only after the close completes, and is called without await.
            command.ExecuteIfPossible();
        }
    }
}
