/*
 * WPF code-behind tied to IssuesViewModel through MvxWpfView and implementing
 * IPreventPreviousViewDisabling; construction only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking;

namespace LannoDor.Views.IssueTracking
{
    /// <summary>
    /// Interaction logic for IssuesView.xaml
    /// </summary>
    public partial class IssuesView : MvxWpfView<IssuesViewModel>, IPreventPreviousViewDisabling
    {
        public IssuesView()
        {
            // Generated from the XAML at build time.
            InitializeComponent();
        }
    }
}
