/*
 * Code-behind for the issue category selection modal, typed to IssueSelectCategoryModalViewModel,
 * with no logic beyond loading its XAML.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueSelectCategoryModalView.xaml
    /// </summary>
    public partial class IssueSelectCategoryModalView : MvxWpfView<IssueSelectCategoryModalViewModel>
	{
		public IssueSelectCategoryModalView()
		{
			// Loads the XAML; the bindings that drive selection are declared there.
			InitializeComponent();
		}
	}
}
