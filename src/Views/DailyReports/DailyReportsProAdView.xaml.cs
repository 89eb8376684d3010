/*
 * Code-behind for the DailyReportsProAdViewModel view, presented as window content; the
 * constructor only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.DailyReports;

#nullable enable
namespace LannoDor.Views.DailyReports
{
  [MvxContentPresentation]
  public partial class DailyReportsProAdView : MvxWpfView<DailyReportsProAdViewModel>
  {
    public DailyReportsProAdView() => this.InitializeComponent();
  }
}
