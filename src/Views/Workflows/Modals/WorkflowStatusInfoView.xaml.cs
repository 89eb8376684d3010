/*
 * MvvmCross view for WorkflowStatusInfoViewModel that loads its XAML and declares IRelativeBelowOf
 * and IHorizontalCenterPopup without adding members of its own.
 */
namespace LannoDor.Views.Workflows.Modals
{
    using Core.ViewModels.Workflows.Modals;
    using MvvmCross.Platforms.Wpf.Views;

    public partial class WorkflowStatusInfoView : MvxWpfView<WorkflowStatusInfoViewModel>, IRelativeBelowOf, IHorizontalCenterPopup
    {
        public WorkflowStatusInfoView()
        {
            InitializeComponent();
        }
    }
}
