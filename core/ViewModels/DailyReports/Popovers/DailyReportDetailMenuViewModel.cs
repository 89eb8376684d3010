/*
 * Exposes the open report's edit, delete, expand-all and collapse-all actions as a popover menu.
 * Each one is forwarded to the detail view model received in Prepare.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.DailyReports.Popovers
{
    /// <summary>
    /// The open report's menu: change its day, delete it, expand or collapse every group.
    /// </summary>
    public class DailyReportDetailMenuViewModel : BaseViewModel, IMvxViewModel<DailyReportDetailViewModel>
    {
        private readonly IMvxNavigationService _navigation;
        private DailyReportDetailViewModel _report;

        public DailyReportDetailMenuViewModel(IMvxNavigationService navigation)
        {
            _navigation = navigation;
            // Each command closes the popover first, so the forwarded action runs after the menu
            // is gone.
            EditCommand = CloseThen(() => _report.EditCommand.Execute(null));
            DeleteCommand = CloseThen(() => _report.DeleteCommand.Execute(null));
            // Expanding and collapsing only set the detail view model's ShouldExpandAll flag to
            // true or false.
            ExpandAllCommand = CloseThen(() => _report.ShouldExpandAll = true);
            CollapseAllCommand = CloseThen(() => _report.ShouldExpandAll = false);
        }

        public bool CanEdit => _report.CanEdit;

        public MvxAsyncCommand EditCommand { get; }

        public MvxAsyncCommand DeleteCommand { get; }

        public MvxAsyncCommand ExpandAllCommand { get; }

        public MvxAsyncCommand CollapseAllCommand { get; }

        public void Prepare(DailyReportDetailViewModel report) => _report = report;

        /// <summary>
        /// The close is awaited before the action runs. The action itself is synchronous, so
        /// forwarded async commands are started but not awaited here.
        /// </summary>
        private MvxAsyncCommand CloseThen(Action action) => new MvxAsyncCommand(async () =>
        {
            await _navigation.Close(this);
            action();
        });
    }
}
