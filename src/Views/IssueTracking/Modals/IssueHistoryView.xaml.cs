/*
 * Code-behind for the issue history modal, an MvvmCross WPF view typed to IssueHistoryViewModel;
 * all behaviour sits in the XAML and view model.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;
using System.Windows.Controls;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueHistoryView.xaml
    /// </summary>
    public partial class IssueHistoryView : MvxWpfView<IssueHistoryViewModel> {
        public IssueHistoryView()
        {
            // Loads the XAML layout declared for this modal.
            InitializeComponent();
        }
    }
}
