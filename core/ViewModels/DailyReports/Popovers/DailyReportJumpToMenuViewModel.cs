/*
 * Lists the open report's sections. On selection it closes itself and publishes a scroll message
 * naming the chosen section to the messenger's subscribers.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using LannoDor.Core.Messages;
using LannoDor.Core.ViewModels.DailyReports.Groups;

namespace LannoDor.Core.ViewModels.DailyReports.Popovers
{
    /// <summary>
    /// Lists the sections of the open report; choosing one scrolls the report to it.
    /// </summary>
    public class DailyReportJumpToMenuViewModel : BaseViewModel, IMvxViewModel<DailyReportDetailViewModel>
    {
        public DailyReportJumpToMenuViewModel(IMvxNavigationService navigation, IMvxMessenger messenger)
        {
            SelectCommand = new MvxAsyncCommand<SectionViewModel>(async section =>
            {
                await navigation.Close(this);
                // The message is published only after the close has completed.
                messenger.Publish(new DailyReportScrollToMessage(this, section.Section));
            }, section => section != null);
        }

        public IEnumerable<SectionViewModel> Sections { get; private set; }

        public MvxAsyncCommand<SectionViewModel> SelectCommand { get; }

        /// <summary>
        /// Only the sections are kept, as the reference the report's Sections returns at Prepare
        /// time.
        /// </summary>
        public void Prepare(DailyReportDetailViewModel report) => Sections = report.Sections;
    }
}
