/*
 * WPF code-behind typed to IssueDocumentPreviewViewModel, which only loads its XAML when
 * constructed.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueDocumentPreview.xaml
    /// </summary>
    public partial class IssueDocumentPreview : MvxWpfView<IssueDocumentPreviewViewModel>
    {
        public IssueDocumentPreview()
        {
            // Creates the elements and named fields declared in the XAML.
            InitializeComponent();
        }
    }
}
