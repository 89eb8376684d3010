/*
 * Code-behind for the issue photo selection modal, an MvvmCross WPF view typed to
 * IssueSelectPhotoViewModel that only loads its XAML.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueSelectPhotoView.xaml
    /// </summary>
    public partial class IssueSelectPhotoView : MvxWpfView<IssueSelectPhotoViewModel>
	{
		public IssueSelectPhotoView()
		{
			// Creates the controls declared in the XAML for photo selection.
			InitializeComponent();
		}
	}
}
