/*
 * Shows an element only when the bound DailyReportSection value contains the flag parsed from the
 * string parameter; anything else, including an unparsable parameter or a value that is not a
 * section, gives Collapsed. A parameter that parses to zero always passes HasFlag.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using LannoDor.Client.Entities.DailyReport;

namespace LannoDor.Converters.DailyReports;
public class SectionFlagToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is DailyReportSection section &&
            Enum.TryParse(parameter as string, out DailyReportSection testFlag) &&
            section.HasFlag(testFlag))
        {
            return Visibility.Visible;
        }

        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
