/*
 * Code-behind for the custom field selection modal; it derives from the non-generic MvxWpfView, so
 * its ViewModel has no specific compile-time type.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueSelectCustomFieldModalView.xaml
    /// </summary>
    public partial class IssueSelectCustomFieldModalView : MvxWpfView
	{
		public IssueSelectCustomFieldModalView()
		{
			// Builds the element tree from the matching XAML file.
			InitializeComponent();
		}
	}
}
