using LannoDor.Core.Enums.DailyReport;
using LannoDor.Core.Helpers;
using LannoDor.Helpers;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace LannoDor.Converters.DailyReports;
/// <summary>
/// Maps <see cref="ReportStatus"/> to a theme brush resolved from the application resources.
/// </summary>
public class DailyReportStatusToBrushConverter : IValueConverter
{
    /// <summary>
    /// Opacity applied to the resolved brush.
    /// </summary>
    public double Opacity { get; set; } = 1.0;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // An unknown value, a missing resource or a brush that is not solid gives Transparent
        // instead of throwing.
        if (value is not ReportStatus status || ResourceLookup.FindBrush(DailyReportVisuals.StatusColorName(status)) is not SolidColorBrush brush)
            return Brushes.Transparent;

        // At full opacity the shared resource brush is returned as is and is never modified.
        if (Opacity >= 1.0) return brush;

        // A copy carries the opacity so the application-wide resource keeps its own. Freezing
        // makes the copy read-only.
        var withOpacity = new SolidColorBrush(brush.Color);
        withOpacity.Opacity = Opacity;
        withOpacity.Freeze();

        return withOpacity;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
