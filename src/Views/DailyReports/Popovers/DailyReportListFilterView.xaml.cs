/*
 * Filter popover for the daily report list that, on its first load, checks the row matching the
 * current date filter. It also releases mouse capture held by a calendar item after a click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.DailyReports.Popovers;

namespace LannoDor.Views.DailyReports.Popovers
{
    /// <summary>
    /// Logique d'interaction pour DailyReportListFilterView.xaml
    /// </summary>
    public partial class DailyReportListFilterView : IRelativeBelowOf, IRelativeAlignWithLeftOf
    {
        public DailyReportListFilterView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing here makes the preselection run only once, even if the popover is
            // loaded again.
            Loaded -= OnLoaded;

            var filters = ViewModel?.Filters;
            if (filters is not null)
            {
                // Exact date takes priority. Before is checked only when just an upper bound is
                // set, for example DateBefore set and DateAfter null. In any other case no row is
                // changed here.
                if (filters.ExactDate is not null)
                    ExactRow.IsChecked = true;
                else if (filters.DateAfter is null && filters.DateBefore is not null)
                    BeforeRow.IsChecked = true;
            }
        }

        private void Calendar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A calendar item can keep the mouse captured after a click, so releasing it lets
            // other controls receive the next click.
            if (Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }
    }
}
