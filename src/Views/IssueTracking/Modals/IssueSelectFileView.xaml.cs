/*
 * Code-behind for the modal that selects a file for an issue, typed to IssueSelectFileViewModel;
 * construction only loads the XAML layout.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;
using System.Windows.Controls;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueSelectFileView.xaml
    /// </summary>
    public partial class IssueSelectFileView : MvxWpfView<IssueSelectFileViewModel> {
        public IssueSelectFileView()
        {
            // Creates the controls declared in the XAML for this modal.
            InitializeComponent();
        }
    }
}
