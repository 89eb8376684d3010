/*
 * MvvmCross view for WorkflowPinMenuViewModel that loads its XAML and declares
 * IVerticalCenterPopup and IRelativeLeftOf without adding members of its own.
 */
namespace LannoDor.Views.Workflows.Popovers
{
    using Core.ViewModels.Workflows.Popovers;
    using MvvmCross.Platforms.Wpf.Views;

    public partial class WorkflowPinMenuView : MvxWpfView<WorkflowPinMenuViewModel>, IVerticalCenterPopup, IRelativeLeftOf
    {
        public WorkflowPinMenuView()
        {
            InitializeComponent();
        }
    }
}
