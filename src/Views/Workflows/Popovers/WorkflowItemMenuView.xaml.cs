/*
 * MvvmCross view for WorkflowItemMenuViewModel that loads its XAML and declares
 * IVerticalCenterPopup and IRelativeLeftOf without adding any members of its own.
 */
namespace LannoDor.Views.Workflows.Popovers
{
    using Core.ViewModels.Workflows.Popovers;
    using MvvmCross.Platforms.Wpf.Views;

    public partial class WorkflowItemMenuView : MvxWpfView<WorkflowItemMenuViewModel>, IVerticalCenterPopup, IRelativeLeftOf
    {
        public WorkflowItemMenuView()
        {
            InitializeComponent();
        }
    }
}
