/*
 * Code-behind for the issues filter view, typed to IssuesFilterViewModel; IssuesListFilterView
 * creates it in code and assigns its view model.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssuesFilterView.xaml
    /// </summary>
    public partial class IssuesFilterView : MvxWpfView<IssuesFilterViewModel>
    {
        public IssuesFilterView()
        {
            // Loads the XAML layout for the filter controls.
            InitializeComponent();
        }
    }
}
