/*
 * Code-behind for the workflow pin link view, bound to WorkflowPinLinkViewModel; it only loads its
 * XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Viewer
{
    public partial class WorkflowPinLinkView : MvxWpfView<WorkflowPinLinkViewModel>
    {
        public WorkflowPinLinkView()
        {
            InitializeComponent();
        }
    }
}
