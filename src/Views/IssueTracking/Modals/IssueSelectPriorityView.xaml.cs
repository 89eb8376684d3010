/*
 * Code-behind for the issue priority selection modal, typed to IssueSelectPriorityViewModel; all
 * behaviour lives in its XAML and view model.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueSelectPriorityView.xaml
    /// </summary>
    public partial class IssueSelectPriorityView : MvxWpfView<IssueSelectPriorityViewModel>
	{
		public IssueSelectPriorityView()
		{
			// Builds the element tree from the matching XAML file.
			InitializeComponent();
		}
	}
}
