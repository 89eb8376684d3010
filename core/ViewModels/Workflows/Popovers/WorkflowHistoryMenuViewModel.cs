/*
 * A popover menu for the history tab of a workflow's details screen, which is handed in by
 * Prepare. Toggling the sort order and clearing the filters each close the popover first. Each
 * then runs the details screen's matching command when it can execute.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Workflows.Popovers
{
    /// <summary>
    /// The history tab's menu: sort order and clearing the filters.
    /// </summary>
    public class WorkflowHistoryMenuViewModel : BaseViewModel, IMvxViewModel<WorkflowDetailViewModel>
    {
        private readonly IMvxNavigationService _navigationService;

        public WorkflowHistoryMenuViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            // Detail is read when the command runs, not when it is built, so Prepare must run
            // before either command is used.
            ToggleSortCommand = new MvxAsyncCommand(() => CloseAndRun(Detail.ToggleHistorySortCommand));
            ClearFiltersCommand = new MvxAsyncCommand(() => CloseAndRun(Detail.ClearHistoryFiltersCommand));
        }

        public WorkflowDetailViewModel Detail { get; private set; }

        public ICommand ToggleSortCommand { get; }

        public ICommand ClearFiltersCommand { get; }

        public void Prepare(WorkflowDetailViewModel parameter) => Detail = parameter;

        private async Task CloseAndRun(ICommand command)
        {
            await _navigationService.Close(this);
            command.ExecuteIfPossible();
        }
    }
}
