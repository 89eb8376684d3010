/*
 * MvvmCross WPF view for WorkflowSelectFileViewModel; the constructor only loads the XAML, and the
 * typed ViewModel comes from MvxWpfView.
 */
namespace LannoDor.Views.Workflows.Modals
{
    using Core.ViewModels.Workflows.Modals;
    using MvvmCross.Platforms.Wpf.Views;

    public partial class WorkflowSelectFileView : MvxWpfView<WorkflowSelectFileViewModel>
    {
        public WorkflowSelectFileView()
        {
            InitializeComponent();
        }
    }
}
