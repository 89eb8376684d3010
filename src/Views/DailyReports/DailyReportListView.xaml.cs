/*
 * Code-behind for the view bound to DailyReportListViewModel; it is presented as window content,
 * and its constructor only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.DailyReports;
using LannoDor.Core.ViewModels.DailyReports.Groups;

#nullable enable
namespace LannoDor.Views.DailyReports
{
  [MvxContentPresentation]
  public partial class DailyReportListView : MvxWpfView<DailyReportListViewModel>
  {
    public DailyReportListView()
    {
      this.InitializeComponent();
    }
  }
}
