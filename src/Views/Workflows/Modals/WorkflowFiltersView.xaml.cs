/*
 * MvvmCross view for WorkflowFiltersViewModel that loads its XAML and declares IRelativeBelowOf
 * and IRelativeAlignWithLeftOf without adding members.
 */
namespace LannoDor.Views.Workflows.Modals
{
    using Core.ViewModels.Workflows.Modals;
    using MvvmCross.Platforms.Wpf.Views;

    public partial class WorkflowFiltersView : MvxWpfView<WorkflowFiltersViewModel>, IRelativeBelowOf, IRelativeAlignWithLeftOf
    {
        public WorkflowFiltersView()
        {
            InitializeComponent();
        }
    }
}
