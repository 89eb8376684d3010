/*
 * Popover view that routes list-row selections to its view model: filter values go to
 * FilterValueSelectedCommand, switch filters toggle in place, and other filter items go to
 * WorkflowFilterSelected.
 */
namespace LannoDor.Views.Workflows.Popovers
{
    using Core.Extensions;
    using Core.ViewModels.Workflows.Entities;
    using Core.ViewModels.Workflows.Modals;
    using MvvmCross.Commands;
    using MvvmCross.Platforms.Wpf.Views;
    using System.Windows.Input;

    public partial class WorkflowHistoryItemsFiltersView : MvxWpfView<WorkflowHistoryItemsFiltersViewModel>, IRelativeBelowOf, IRelativeAlignWithRightOf
    {
        /// <summary>
        /// Each read of this property builds a new command; an item of any other type, or null,
        /// fails both type checks and is ignored.
        /// </summary>
        public ICommand FilterRowSelectedCommand => new MvxCommand<object>(item =>
            {
                // Handle selection of item in list.
                if (item is WorkflowFilterValuesViewModel vm)
                {
                    // If ViewModel or its command is null, the null-conditional chain turns the
                    // selection into a no-op.
                    ViewModel?.FilterValueSelectedCommand?.ExecuteIfPossible(vm);
                }
                else if (item is WorkflowFilterItemViewModel filter)
                {
                    // A switch filter flips Selected directly and returns early, so
                    // WorkflowFilterSelected never receives it.
                    if (filter.IsSwitch)
                    {
                        // toggle on / off this filter
                        filter.Selected = !filter.Selected;
                        return;
                    }

                    this.ViewModel?.WorkflowFilterSelected?.ExecuteIfPossible(item);
                }
            });


        public WorkflowHistoryItemsFiltersView()
        {
            InitializeComponent();
        }
    }
}
