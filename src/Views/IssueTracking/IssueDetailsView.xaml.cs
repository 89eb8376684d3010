/*
 * WPF code-behind whose MvxWpfView base types its ViewModel property as IssueDetailViewModel; the
 * class also implements IPreventPreviousViewDisabling.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking;

namespace LannoDor.Views.IssueTracking
{
    /// <summary>
    /// Interaction logic for IssueDetailsView.xaml
    /// </summary>
    public partial class IssueDetailsView : MvxWpfView<IssueDetailViewModel>, IPreventPreviousViewDisabling
    {
        public IssueDetailsView()
        {
            // Builds the element tree declared in the XAML.
            InitializeComponent();
        }
    }
}
