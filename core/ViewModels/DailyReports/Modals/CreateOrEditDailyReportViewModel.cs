/*
 * Runs the modal that creates a report for a day or moves an existing one, and returns the saved
 * report to the navigation caller. Prepare decides the mode from whether the passed report has an
 * empty id. Save calls the service and closes with its result. A service error keeps the modal
 * open with a localized message.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.DailyReports.Modals
{
    /// <summary>
    /// Creates a report for a day (given a report with no id: its project), or moves a report to
    /// another day; the result is the saved report, null when closed without saving.
    /// </summary>
    public class CreateOrEditDailyReportViewModel : BaseViewModel, IMvxViewModel<DailyReport, DailyReport>
    {
        private readonly IDailyReportService _service;
        private readonly IMvxNavigationService _navigation;
        private DailyReport _report;
        private DateTime _date = DateTime.Today;
        private string _error;

        public CreateOrEditDailyReportViewModel(IDailyReportService service, IMvxNavigationService navigation)
        {
            _service = service;
            _navigation = navigation;
            SaveCommand = new MvxAsyncCommand(Save);
            CloseCommand = new MvxAsyncCommand(() => Close(null));
        }

        /// <summary>
        /// An empty Guid marks a report that hasn't been saved yet.
        /// </summary>
        public bool IsNew => _report.Id == Guid.Empty;

        public DateTime Date
        {
            get => _date;
            // Only the calendar day is kept; any time part is dropped.
            set => SetProperty(ref _date, value.Date);
        }

        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public void Prepare(DailyReport report)
        {
            _report = report;
            // A new report keeps the default of today; an existing one starts on its current day.
            if (!IsNew)
                Date = report.Date;
        }

        public Task Close(DailyReport result) => _navigation.Close(this, result);

        private async Task Save()
        {
            DailyReport saved;
            try
            {
                Error = null;
                var edited = _report.Clone();
                edited.Date = Date;
                // Create takes only the project id and the chosen day. An existing report is sent
                // as a clone carrying the new date.
                saved = IsNew ? await _service.Create(_report.ProjectId, Date) : await _service.Save(edited);
            }
            catch (InvalidOperationException e)
            {
                // Only InvalidOperationException is turned into a message. Returning skips Close,
                // so the user can pick another day.
                Error = Localize(e.Message);
                return;
            }

            await Close(saved);
        }
    }
}
