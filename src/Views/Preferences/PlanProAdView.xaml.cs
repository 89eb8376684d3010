/*
 * MvvmCross WPF view for PlanProAdViewModel, shown as content through the MvxContentPresentation
 * attribute; it only loads its XAML.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Preferences;

namespace LannoDor.Views.Preferences
{
	[MvxContentPresentation]
	public partial class PlanProAdView : MvxWpfView<PlanProAdViewModel>
	{
		public PlanProAdView()
		{
			InitializeComponent();
		}
	}
}
