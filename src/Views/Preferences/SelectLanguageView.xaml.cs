/*
 * MvvmCross WPF view for SelectLanguageViewModel whose constructor does nothing beyond loading the
 * XAML layout.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Preferences;

namespace LannoDor.Views.Preferences
{
    public partial class SelectLanguageView : MvxWpfView<SelectLanguageViewModel>
	{
		public SelectLanguageView()
		{
			InitializeComponent();
		}
	}
}
