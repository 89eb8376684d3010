/*
 * Code-behind for the modal that picks an issue assignee, typed to IssueSelectAssigneeViewModel;
 * construction only loads the XAML layout.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueSelectAssigneeView.xaml
    /// </summary>
    public partial class IssueSelectAssigneeView : MvxWpfView<IssueSelectAssigneeViewModel> {
        public IssueSelectAssigneeView()
        {
            // Builds the element tree from the matching XAML file.
            InitializeComponent();
        }
    }
}
