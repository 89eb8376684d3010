/*
 * Code-behind for the issue due date modal, an MvvmCross WPF view typed to
 * IssueSelectDueDateViewModel that only loads its XAML layout.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueSelectDueDateView.xaml
    /// </summary>
    public partial class IssueSelectDueDateView : MvxWpfView<IssueSelectDueDateViewModel> {
        public IssueSelectDueDateView()
        {
            // Loads the XAML layout that binds to the due date view model.
            InitializeComponent();
        }
    }
}
