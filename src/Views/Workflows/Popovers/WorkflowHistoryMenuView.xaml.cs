/*
 * MvvmCross view for WorkflowHistoryMenuViewModel that loads its XAML and declares
 * IRelativeBelowOf and IRelativeAlignWithRightOf without adding members of its own.
 */
namespace LannoDor.Views.Workflows.Popovers
{
    using Core.ViewModels.Workflows.Popovers;
    using MvvmCross.Platforms.Wpf.Views;

    public partial class WorkflowHistoryMenuView : MvxWpfView<WorkflowHistoryMenuViewModel>, IRelativeBelowOf, IRelativeAlignWithRightOf
    {
        public WorkflowHistoryMenuView()
        {
            InitializeComponent();
        }
    }
}
