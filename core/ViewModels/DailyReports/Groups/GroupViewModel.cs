/*
 * Bundles a detail-page group's kind, title and section view models, all fixed at construction;
 * Sections is the list that was passed in.
 */
using LannoDor.Core.Enums.DailyReport;

namespace LannoDor.Core.ViewModels.DailyReports.Groups
{
    /// <summary>
    /// A group of sections of the daily-report detail.
    /// </summary>
    public class GroupViewModel
    {
        public GroupViewModel(DailyReportGroup type, string title, List<SectionViewModel> sections)
        {
            Type = type;
            Title = title;
            Sections = sections;
        }

        public DailyReportGroup Type { get; }

        public string Title { get; }

        public List<SectionViewModel> Sections { get; }
    }
}
