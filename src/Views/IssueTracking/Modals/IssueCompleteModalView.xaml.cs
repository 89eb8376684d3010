/*
 * WPF code-behind for a modal tied to IssueCompleteViewModel; the generic base supplies the typed
 * ViewModel property.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Views;

using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueCompleteModalView.xaml
    /// </summary>
    public partial class IssueCompleteModalView : MvxWpfView<IssueCompleteViewModel>
    {
        public IssueCompleteModalView()
        {
            // Loads the XAML content.
            InitializeComponent();
        }
    }
}
