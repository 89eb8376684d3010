/*
 * WPF code-behind whose generic argument ties it to EditIssueListModalViewModel, even though the
 * class name differs.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for EditTypeAndCategoryModalView.xaml
    /// </summary>
    public partial class EditTypeAndCategoryModalView : MvxWpfView<EditIssueListModalViewModel>
    {
        public EditTypeAndCategoryModalView()
        {
            // Loads the markup and builds the modal's controls.
            InitializeComponent();
        }
    }
}
