/*
 * WPF code-behind that pairs this modal with IssueCloseViewModel through the MvxWpfView generic
 * base and only loads markup.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueCloseModalView.xaml
    /// </summary>
    public partial class IssueCloseModalView : MvxWpfView<IssueCloseViewModel>
    {
        public IssueCloseModalView()
        {
            // Builds the XAML element tree.
            InitializeComponent();
        }
    }
}
