/*
 * Presents the workflow list's filters, handed in through Prepare as the caller's own list.
 * Ticking a value changes those filter objects directly, so it applies at once.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Core.ViewModels.Workflows.Modals
{
    /// <summary>
    /// The workflow list's filters; a change applies at once.
    /// </summary>
    public class WorkflowFiltersViewModel : BaseViewModel, IMvxViewModel<List<WorkflowFilterItemViewModel>>
    {
        public WorkflowFiltersViewModel(IMvxNavigationService navigationService)
        {
            // Clears each filter's switch and chosen values; each filter raises its own change
            // notifications.
            ClearCommand = new MvxCommand(() => Filters.ForEach(f => f.Clear()));
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public List<WorkflowFilterItemViewModel> Filters { get; private set; }

        public ICommand ClearCommand { get; }

        public ICommand CloseCommand { get; }

        public void Prepare(List<WorkflowFilterItemViewModel> parameter) => Filters = parameter;
    }
}
