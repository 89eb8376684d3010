/*
 * Lists the open report's sections. When one is picked, it closes itself and asks the detail view
 * model to open a blank row editor for that section.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.DailyReports.Groups;

namespace LannoDor.Core.ViewModels.DailyReports.Popovers
{
    /// <summary>
    /// Offers the sections of the open report a row can be added to.
    /// </summary>
    public class DailyReportAddMenuViewModel : BaseViewModel, IMvxViewModel<DailyReportDetailViewModel>
    {
        private DailyReportDetailViewModel _report;

        public DailyReportAddMenuViewModel(IMvxNavigationService navigation)
        {
            SelectCommand = new MvxAsyncCommand<SectionViewModel>(async section =>
            {
                await navigation.Close(this);
                await _report.EditItem(section.Section, null);
            }, section => section?.AddCommand.CanExecute(null) == true);
        }

        public IEnumerable<SectionViewModel> Sections => _report.Sections;

        public MvxAsyncCommand<SectionViewModel> SelectCommand { get; }

        public void Prepare(DailyReportDetailViewModel report) => _report = report;
    }
}
