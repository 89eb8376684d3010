using LannoDor.Core.Enums.DailyReport;

namespace LannoDor.Core.Helpers
{
    public static class DailyReportVisuals
    {
        /// <summary>
        /// The design colour token of a report status.
        /// </summary>
        public static string StatusColorName(ReportStatus status) => status switch
        {
            ReportStatus.Submitted => "info-500",
            ReportStatus.Approved => "success",
            ReportStatus.Rejected => "error-500",
            _ => "gray-500"
        };
    }
}
