/*
 * MvvmCross view for WorkflowJumpToMenuViewModel that loads its XAML and declares IRelativeBelowOf
 * and IRelativeAlignWithRightOf without adding members of its own.
 */
namespace LannoDor.Views.Workflows.Popovers
{
    using Core.ViewModels.Workflows.Popovers;
    using MvvmCross.Platforms.Wpf.Views;

    public partial class WorkflowJumpToMenuView : MvxWpfView<WorkflowJumpToMenuViewModel>, IRelativeBelowOf, IRelativeAlignWithRightOf
    {
        public WorkflowJumpToMenuView()
        {
            InitializeComponent();
        }
    }
}
