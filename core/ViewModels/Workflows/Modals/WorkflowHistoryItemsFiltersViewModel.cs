/*
 * Drives a two-level picker for history filters, with one Items list showing either level. Prepare
 * shows the filters. Choosing a filter makes it SelectedFilter and swaps Items to its values,
 * where a tap toggles a value. Back clears SelectedFilter and shows the filters again. Clear
 * resets every filter, whichever level is shown.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Core.ViewModels.Workflows.Modals
{
    /// <summary>
    /// The history's filters: Items lists the filters, or the values of the filter chosen.
    /// </summary>
    public class WorkflowHistoryItemsFiltersViewModel : BaseViewModel, IMvxViewModel<List<WorkflowFilterItemViewModel>>
    {
        private List<WorkflowFilterItemViewModel> _filters;
        private WorkflowFilterItemViewModel _selectedFilter;
        private IEnumerable<object> _items;

        public WorkflowHistoryItemsFiltersViewModel()
        {
            WorkflowFilterSelected = new MvxCommand<WorkflowFilterItemViewModel>(filter =>
            {
                SelectedFilter = filter;
                // Items holds either the filters or one filter's values, so a view bound to it
                // sees both item types.
                Items = filter.Values;
            }, filter => filter != null);
            // The value's setter makes its filter raise IsActive on each toggle.
            FilterValueSelectedCommand = new MvxCommand<WorkflowFilterValuesViewModel>(value => value.IsSelected = !value.IsSelected, value => value != null);
            BackCommand = new MvxCommand(() =>
            {
                SelectedFilter = null;
                Items = _filters;
            });
            ClearCommand = new MvxCommand(() => _filters.ForEach(f => f.Clear()));
        }

        public WorkflowFilterItemViewModel SelectedFilter
        {
            get => _selectedFilter;
            private set => SetProperty(ref _selectedFilter, value);
        }

        public IEnumerable<object> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        public ICommand WorkflowFilterSelected { get; }

        public ICommand FilterValueSelectedCommand { get; }

        public ICommand BackCommand { get; }

        public ICommand ClearCommand { get; }

        public void Prepare(List<WorkflowFilterItemViewModel> parameter) => Items = _filters = parameter;
    }
}
