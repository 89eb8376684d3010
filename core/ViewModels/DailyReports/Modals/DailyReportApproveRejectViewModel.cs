/*
 * Runs the review modal for a submitted report. Prepare takes the report and whether it is being
 * approved, and Confirm sends both, with the typed comment, to the service. On success the modal
 * closes with the reviewed report. An InvalidOperationException instead shows its localized
 * message and leaves the modal open. Cancel closes with null.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.DailyReports.Modals
{
    /// <summary>
    /// Approves or rejects a submitted report with a comment (required to reject); the result is
    /// the reviewed report, null when closed without reviewing.
    /// </summary>
    public class DailyReportApproveRejectViewModel : BaseViewModel, IMvxViewModel<(DailyReport Report, bool Approve), DailyReport>
    {
        private readonly IDailyReportService _service;
        private readonly IMvxNavigationService _navigation;
        private string _comment;
        private string _error;

        public DailyReportApproveRejectViewModel(IDailyReportService service, IMvxNavigationService navigation)
        {
            _service = service;
            _navigation = navigation;
            ConfirmCommand = new MvxAsyncCommand(Confirm);
            CancelCommand = new MvxAsyncCommand(() => _navigation.Close(this, null));
        }

        public DailyReport Report { get; private set; }

        public bool IsApproving { get; private set; }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        public MvxAsyncCommand ConfirmCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }

        /// <summary>
        /// MvvmCross uses this to deliver the value passed to Close back to the caller awaiting the
        /// navigation.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// The tuple is deconstructed so the view can bind Report and IsApproving separately.
        /// </summary>
        public void Prepare((DailyReport Report, bool Approve) parameter) => (Report, IsApproving) = parameter;

        private async Task Confirm()
        {
            DailyReport reviewed;
            try
            {
                // The previous error is cleared before each attempt, so a stale message doesn't
                // remain after a retry.
                Error = null;
                reviewed = await _service.Review(Report, IsApproving, Comment);
            }
            catch (InvalidOperationException e)
            {
                // Other exception types aren't caught here and propagate out of the command.
                Error = Localize(e.Message);
                return;
            }

            await _navigation.Close(this, reviewed);
        }
    }
}
