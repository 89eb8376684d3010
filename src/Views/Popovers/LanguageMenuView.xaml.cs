/*
 * MvvmCross WPF view for LanguageMenuViewModel whose constructor does nothing beyond loading the
 * XAML layout.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Preferences;

namespace LannoDor.Views.Popovers
{
	public partial class LanguageMenuView : MvxWpfView<LanguageMenuViewModel>
	{
		public LanguageMenuView()
		{
			InitializeComponent();
		}
	}
}
