/*
 * Code-behind for the issue history detail modal, an MvvmCross WPF view typed to
 * IssueHistoryDetailViewModel that only loads the layout from its XAML.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;
using System.Windows.Controls;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueHistoryDetailView.xaml
    /// </summary>
    public partial class IssueHistoryDetailView : MvxWpfView<IssueHistoryDetailViewModel> {
        public IssueHistoryDetailView()
        {
            // Creates the controls named in the XAML, which bind to the typed view model.
            InitializeComponent();
        }
    }
}
