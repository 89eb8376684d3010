/*
 * Code-behind for the issue type selection modal, an MvvmCross WPF view typed to
 * IssueSelectTypeModalViewModel with no logic of its own.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueSelectTypeModalView.xaml
    /// </summary>
    public partial class IssueSelectTypeModalView : MvxWpfView<IssueSelectTypeModalViewModel>
	{
		public IssueSelectTypeModalView()
		{
			// Loads the XAML layout that binds to the type selection view model.
			InitializeComponent();
		}
	}
}
