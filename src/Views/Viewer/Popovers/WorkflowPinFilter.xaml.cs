/*
 * View class WorkflowPinFilterView, typed to WorkflowPinFilterViewModel; its code-behind only
 * loads the XAML, which holds the controls and bindings.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.Models.Workflows;
using LannoDor.Core.ViewModels.Workflows;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class WorkflowPinFilterView : MvxWpfView<WorkflowPinFilterViewModel>
    {
        public WorkflowPinFilterView()
        {
            this.InitializeComponent();
        }
    }
}
