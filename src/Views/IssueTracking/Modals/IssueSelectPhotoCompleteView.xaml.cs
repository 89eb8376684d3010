/*
 * Code-behind for the photo completion modal in issue tracking, typed to
 * IssueSelectPhotoCompleteViewModel; its constructor only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueSelectPhotoCompleteView.xaml
    /// </summary>
    public partial class IssueSelectPhotoCompleteView : MvxWpfView<IssueSelectPhotoCompleteViewModel>
	{
		public IssueSelectPhotoCompleteView()
		{
			// Loads the XAML layout that binds to the photo completion view model.
			InitializeComponent();
		}
	}
}
