/*
 * Code-behind for the home screen, marked for MvvmCross content presentation, which only loads its
 * XAML.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views
{
	[MvxContentPresentation]
	public partial class HomeView : MvxWpfView<HomeViewModel>
	{
		public HomeView()
		{
			InitializeComponent();
		}
	}
}
