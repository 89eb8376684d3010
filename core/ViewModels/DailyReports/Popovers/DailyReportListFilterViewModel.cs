/*
 * Edits a date filter for the report list it receives in Prepare and hands the result back through
 * the list's ApplyFilters. On Apply, the mode flags and the date are combined into a
 * DailyReportFilters. Clear applies an empty filter set instead. Both close the popover before the
 * list reloads.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Models;

namespace LannoDor.Core.ViewModels.DailyReports.Popovers
{
    /// <summary>
    /// Filters the report list on a day: exactly that day, or the days after or before it.
    /// </summary>
    public class DailyReportListFilterViewModel : BaseViewModel, IMvxViewModel<DailyReportListViewModel>
    {
        private DailyReportListViewModel _list;
        private bool _isExact;
        /// <summary>
        /// With no other choice made, the popover starts on reports after the chosen day.
        /// </summary>
        private bool _isAfter = true;
        private bool _isBefore;
        private DateTime? _date = DateTime.Today;

        public DailyReportListFilterViewModel(IMvxNavigationService navigation)
        {
            ApplyCommand = new MvxAsyncCommand(async () =>
            {
                await navigation.Close(this);
                // Each flag fills its own field independently with the same date. For example,
                // IsAfter alone with date d gives DateAfter = d and leaves the other two null;
                // checking several flags sets several fields.
                await _list.ApplyFilters(new DailyReportFilters
                {
                    ExactDate = IsExact ? Date : null,
                    DateAfter = IsAfter ? Date : null,
                    DateBefore = IsBefore ? Date : null
                });
            });
            ClearCommand = new MvxAsyncCommand(async () =>
            {
                await navigation.Close(this);
                // An empty filter set makes the list's IsFiltered false.
                await _list.ApplyFilters(new DailyReportFilters());
            });
        }

        /// <summary>
        /// The filters applied now.
        /// </summary>
        public DailyReportFilters Filters { get; private set; }

        public bool IsExact
        {
            get => _isExact;
            set => SetProperty(ref _isExact, value);
        }

        public bool IsAfter
        {
            get => _isAfter;
            set => SetProperty(ref _isAfter, value);
        }

        public bool IsBefore
        {
            get => _isBefore;
            set => SetProperty(ref _isBefore, value);
        }

        public DateTime? Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        public MvxAsyncCommand ApplyCommand { get; }

        public MvxAsyncCommand ClearCommand { get; }

        public void Prepare(DailyReportListViewModel list)
        {
            _list = list;
            Filters = list.Filters;
            // The shown date prefers the exact date, then the before date, then the after date,
            // and falls back to today.
            Date = Filters.ExactDate ?? Filters.DateBefore ?? Filters.DateAfter ?? DateTime.Today;
        }
    }
}
