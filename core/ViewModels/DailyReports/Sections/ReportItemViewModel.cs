/*
 * Wraps a report item entity for a row and its form, carrying the report's day and a read-only
 * flag that notifies bindings when set.
 */
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Interfaces;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.DailyReports.Sections
{
    /// <summary>
    /// A row of a section, and what its addition form edits.
    /// </summary>
    public class ReportItemViewModel<TItem> : MvxNotifyPropertyChanged, IBaseReportItem where TItem : ReportItem
    {
        private bool _isReadOnly;

        public ReportItemViewModel(TItem entity, DateTime reportDate)
        {
            Entity = entity;
            // Only the day is kept; any time of day on the passed date is dropped.
            ReportDate = reportDate.Date;
        }

        public TItem Entity { get; }

        public DateTime ReportDate { get; }

        public Guid Id => Entity.Id;

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => SetProperty(ref _isReadOnly, value);
        }
    }
}
