/*
 * Code-behind for the features screen, typed to FeaturesViewModel, which only loads its XAML
 * layout.
 */
using System.Windows;
using MvvmCross.Localization;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.Helpers;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views
{
	public partial class FeaturesView : MvxWpfView<FeaturesViewModel>
	{
		public FeaturesView()
		{
			InitializeComponent();
		}
	}
}
