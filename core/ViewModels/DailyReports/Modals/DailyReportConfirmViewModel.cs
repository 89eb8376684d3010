/*
 * Asks the user to confirm sending a report for review and returns the choice through navigation:
 * Confirm closes with true, and Cancel closes with false.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities.DailyReport;

namespace LannoDor.Core.ViewModels.DailyReports.Modals
{
    /// <summary>
    /// Asks to confirm that the report is sent for review; true when confirmed.
    /// </summary>
    public class DailyReportConfirmViewModel : BaseViewModel, IMvxViewModel<DailyReport, bool>
    {
        public DailyReportConfirmViewModel(IMvxNavigationService navigation)
        {
            ConfirmCommand = new MvxAsyncCommand(() => navigation.Close(this, true));
            CancelCommand = new MvxAsyncCommand(() => navigation.Close(this, false));
        }

        public DailyReport Report { get; private set; }

        public MvxAsyncCommand ConfirmCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// The report is kept only for the view to show; neither command reads it.
        /// </summary>
        public void Prepare(DailyReport report) => Report = report;
    }
}
