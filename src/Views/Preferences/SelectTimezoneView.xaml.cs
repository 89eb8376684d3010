/*
 * MvvmCross WPF view for SelectTimezoneViewModel whose constructor does nothing beyond loading the
 * XAML layout.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Preferences;

namespace LannoDor.Views.Preferences
{
	public partial class SelectTimezoneView : MvxWpfView<SelectTimezoneViewModel>
	{
		public SelectTimezoneView()
		{
			InitializeComponent();
		}
	}
}
