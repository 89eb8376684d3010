using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.Extensions;
using LannoDor.Core.ViewModels.DailyReports;
using LannoDor.Core.ViewModels.DailyReports.Groups;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

#nullable enable
namespace LannoDor.Views.DailyReports
{
  [MvxContentPresentation]
  public partial class DailyReportListView : MvxWpfView<DailyReportListViewModel>
  {
    public DailyReportListView()
    {
      this.InitializeComponent();
      ((UIElement) this.DailyReportList).AddHandler(UIElement.MouseLeftButtonUpEvent, (Delegate) new MouseButtonEventHandler(this.DailyReportList_MouseLeftButtonUp), true);
    }

    /// <summary>
    /// Handler is added with handledEventsToo, so it sees clicks the list item already handled.
    /// </summary>
    private void DailyReportList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      DependencyObject? originalSource = e.OriginalSource as DependencyObject;
      while (originalSource != null && !(originalSource is ListViewItem))
      {
        // Clicks on buttons inside a row do their own action and must not also select the report.
        if (originalSource is ButtonBase)
          return;
        // Non-visual elements such as text runs have no visual parent, so the logical tree is used
        // to keep climbing.
        originalSource = originalSource is Visual ? VisualTreeHelper.GetParent(originalSource) : LogicalTreeHelper.GetParent(originalSource);
      }
      object content;
      // Clicks outside any row, or on a row without content, select nothing.
      if (!(originalSource is ListViewItem listViewItem) || (content = listViewItem.Content) == null)
        return;
      DailyReportListViewModel viewModel = this.ViewModel;
      viewModel?.SelectDailyReportCommand?.ExecuteIfPossible(content);
    }
  }
}
