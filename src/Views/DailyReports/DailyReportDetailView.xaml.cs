/*
 * Code-behind for the daily report detail screen, shown as window content, that listens for
 * DailyReportScrollToMessage and moves the display to the requested section. While the view is
 * loaded it holds one main-thread messenger subscription. A message is mapped to a group, and
 * GroupsList is asked to scroll to that group. After the dispatcher catches up, the matching
 * visible ReportItemListSection is found in the visual tree, expanded and brought into view.
 */
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Controls.Sections;
using LannoDor.Core.Enums.DailyReport;
using LannoDor.Core.Extensions;
using LannoDor.Core.Messages;
using LannoDor.Core.ViewModels.DailyReports;
using LannoDor.Core.ViewModels.DailyReports.Groups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

#nullable enable
namespace LannoDor.Views.DailyReports
{
  [MvxContentPresentation]
  public partial class DailyReportDetailView : MvxWpfView<DailyReportDetailViewModel>
  {
    /// <summary>
    /// Resolved from the MvvmCross IoC container once, when the view is constructed, and reused for
    /// every subscription.
    /// </summary>
    private readonly 
    #nullable disable
    IMvxMessenger _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
    /// <summary>
    /// Non-null only while subscribed; OnLoaded and OnUnloaded use it to keep at most one live
    /// subscription.
    /// </summary>
    private MvxSubscriptionToken _scrollToken;

    public DailyReportDetailView()
    {
      this.InitializeComponent();
      this.Loaded += new RoutedEventHandler(this.OnLoaded);
      this.Unloaded += new RoutedEventHandler(this.OnUnloaded);
    }

    /// <summary>
    /// Loaded can fire more than once for the same instance, so the null check stops a second
    /// subscription when one already exists.
    /// </summary>
    private void OnLoaded(object sender, EventArgs e)
    {
      if (this._scrollToken != null)
        return;
      this._scrollToken = this._messenger.SubscribeOnMainThread<DailyReportScrollToMessage>(new Action<DailyReportScrollToMessage>(this.OnScrollTo));
    }

    /// <summary>
    /// Disposing the token ends the subscription, and nulling it lets the next Loaded subscribe
    /// again.
    /// </summary>
    private void OnUnloaded(object sender, EventArgs e)
    {
      this._scrollToken?.Dispose();
      this._scrollToken = (MvxSubscriptionToken) null;
    }

    /// <summary>
    /// Stops early if the section has no group mapping, or if ScrollToGroup returns false. An item
    /// matches only when it is a GroupViewModel whose Type equals that group.
    /// </summary>
    private void OnScrollTo(DailyReportScrollToMessage message)
    {
      DailyReportGroup? group = message.Section.ToDailyReportGroup();
      if (!group.HasValue || !this.GroupsList.ScrollToGroup((Predicate<object>) (item => item is GroupViewModel groupViewModel && (DailyReportGroup?) groupViewModel.Type == group)))
        return;
      // Queued at Loaded priority so the section search runs only after the dispatcher has handled
      // higher-priority layout and render work, including work caused by the scroll.
      this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Delegate) new Action(() => this.ExpandAndShowSection(message.Section)));
    }

    private void ExpandAndShowSection(DailyReportSection sectionType)
    {
      // Takes the first visible section of the requested type in depth-first order; if none is
      // found, nothing happens.
      ReportItemListSection section = Descendants<ReportItemListSection>((DependencyObject) this.GroupsList).FirstOrDefault<ReportItemListSection>((Func<ReportItemListSection, bool>) (s => s.SectionType == sectionType && s.IsVisible));
      if (section == null)
        return;
      section.IsExpanded = true;
      // Deferred again so expansion can be laid out first. The rectangle starts at the section's
      // top-left and is as tall as DetailsScroll's viewport, e.g. Rect(0, 0, width, 600) for a
      // 600-high viewport, so the section is shown from its top.
      this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Delegate) new Action(() => ((FrameworkElement) section).BringIntoView(new Rect(0.0, 0.0, ((FrameworkElement) section).ActualWidth, this.DetailsScroll.ViewportHeight))));
    }

    /// <summary>
    /// Lazy depth-first, pre-order walk: each matching child is yielded before anything beneath it,
    /// and the child count is read again on every loop pass.
    /// </summary>
    private static IEnumerable<T> Descendants<T>(DependencyObject root) where T : DependencyObject
    {
      int i = 0;
      while (i < VisualTreeHelper.GetChildrenCount(root))
      {
        DependencyObject child = VisualTreeHelper.GetChild(root, i);
        T t = child as T;
        if ((object) t != null)
          yield return t;
        foreach (T descendant in Descendants<T>(child))
          yield return descendant;
        ++i;
      }
    }
  }
}
