/*
 * Turns a sequence of weekly group view models into a ListCollectionView of all their daily
 * reports, grouped by week. Convert flattens the reports in group order and records each report's
 * group in a dictionary. The nested LookupConverter then maps each row to its owning group object,
 * which becomes the row's group key. Null or non-matching input yields an empty view.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using LannoDor.Core.ViewModels.DailyReports;
using LannoDor.Core.ViewModels.DailyReports.Entities;

namespace LannoDor.Converters.DailyReports;
public class DailyReportWeekGroupsToCollectionViewConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var groups = (value as IEnumerable<DailyReportWeekGroupViewModel>)?.ToList() ?? [];
        var map = new Dictionary<DailyReportViewModel, DailyReportWeekGroupViewModel>();
        var flat = new List<DailyReportViewModel>();

        foreach (var group in groups)
        {
            foreach (var row in group.DailyReports)
            {
                // If a report appears in two groups, the dictionary keeps the last one while the
                // flat list holds the report twice, so both copies land in that last group.
                map[row] = group;
                flat.Add(row);
            }
        }

        var view = new ListCollectionView(flat);
        view.GroupDescriptions.Add(new PropertyGroupDescription(
            null,
            new LookupConverter(map)));

        return view;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();

    private sealed class LookupConverter(Dictionary<DailyReportViewModel, DailyReportWeekGroupViewModel> groups) : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DailyReportViewModel row && groups.TryGetValue(row, out var group) ? group : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
