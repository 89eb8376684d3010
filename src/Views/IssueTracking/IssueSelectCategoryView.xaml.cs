/*
 * WPF code-behind tied to IssueSelectCategoryViewModel through its generic base; the class itself
 * only loads its markup.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking;

namespace LannoDor.Views.IssueTracking
{
    /// <summary>
    /// Interaction logic for IssueSelectCategoryView.xaml
    /// </summary>
    public partial class IssueSelectCategoryView : MvxWpfView<IssueSelectCategoryViewModel>
    {
        public IssueSelectCategoryView()
        {
            // Must run first in the constructor so that named XAML elements exist.
            InitializeComponent();
        }
    }
}
