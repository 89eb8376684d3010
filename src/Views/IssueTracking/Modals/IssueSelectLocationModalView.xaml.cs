/*
 * Code-behind for the issue location selection modal; like the custom field modal it uses the
 * non-generic MvxWpfView and adds no logic.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueSelectLocationModalView.xaml
    /// </summary>
    public partial class IssueSelectLocationModalView : MvxWpfView
	{
		public IssueSelectLocationModalView()
		{
			// Builds the element tree from the matching XAML file.
			InitializeComponent();
		}
	}
}
