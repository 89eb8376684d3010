/*
 * WPF code-behind typed to IssueCommentViewModel through MvxWpfView; construction does nothing but
 * load the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

using System.Windows.Controls;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueCommentView.xaml
    /// </summary>
    public partial class IssueCommentView : MvxWpfView<IssueCommentViewModel>
    {
        public IssueCommentView()
        {
            // Instantiates the controls declared in the markup.
            InitializeComponent();
        }
    }
}
