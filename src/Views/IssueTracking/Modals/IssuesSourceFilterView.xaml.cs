/*
 * Code-behind for the issues source filter popup, typed to IssuesSourceFilterViewModel and
 * implementing IRelativeBelowOf and IHorizontalCenterPopup; its constructor only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssuesSourceFilterView.xaml
    /// </summary>
    public partial class IssuesSourceFilterView : MvxWpfView<IssuesSourceFilterViewModel>, IRelativeBelowOf, IHorizontalCenterPopup
	{
		public IssuesSourceFilterView()
		{
			// Builds the element tree from the matching XAML file.
			InitializeComponent();
		}
	}
}
