/*
 * MvvmCross WPF view for WorkflowFileUploadErrorViewModel; the constructor only loads the XAML,
 * and the typed ViewModel property comes from MvxWpfView.
 */
namespace LannoDor.Views.Workflows.Modals
{
    using Core.ViewModels.Workflows.Modals;
    using MvvmCross.Platforms.Wpf.Views;

    public partial class WorkflowFileUploadErrorView : MvxWpfView<WorkflowFileUploadErrorViewModel>
    {
        public WorkflowFileUploadErrorView()
        {
            InitializeComponent();
        }
    }
}
