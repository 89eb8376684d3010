using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Extensions;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.DailyReports.Groups;

namespace LannoDor.Core.ViewModels.DailyReports
{
    /// <summary>
    /// Adds a row to a section of a report, or edits one; the result is the saved report, null
    /// when nothing was saved.
    /// </summary>
    public class DailyReportAdditionViewModel : BaseViewModel, IMvxViewModel<(DailyReport Report, DailyReportSection Section, Guid? ItemId), DailyReport>
    {
        private readonly IDailyReportService _service;
        private readonly IMvxNavigationService _navigation;
        private DailyReport _report;
        private string _error;

        public DailyReportAdditionViewModel(IDailyReportService service, IMvxNavigationService navigation)
        {
            _service = service;
            _navigation = navigation;
            SaveCommand = new MvxAsyncCommand(Save);
            CancelCommand = new MvxAsyncCommand(() => _navigation.Close(this, null));
        }

        public DailyReportSection Section { get; private set; }

        public string Title { get; private set; }

        /// <summary>
        /// The row edited: the data context of the section's addition form.
        /// </summary>
        public IBaseReportItem Item { get; private set; }

        public bool IsNew { get; private set; }

        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public void Prepare((DailyReport Report, DailyReportSection Section, Guid? ItemId) parameter)
        {
            _report = parameter.Report.Clone();
            Section = parameter.Section;
            Title = Localize("daily_report_section_" + Section.ToString().ToLowerInvariant());
            var items = _report.Items(Section);
            var item = items.Cast<ReportItem>().FirstOrDefault(i => i.Id == parameter.ItemId);
            IsNew = item == null;
            if (IsNew)
            {
                item = Section.CreateItem();
                items.Add(item);
            }

            Item = SectionViewModel.CreateItemViewModel(item, _report.Date);
        }

        private async Task Save()
        {
            DailyReport saved;
            try
            {
                Error = null;
                saved = await _service.Save(_report);
            }
            catch (InvalidOperationException e)
            {
                Error = Localize(e.Message);
                return;
            }

            await _navigation.Close(this, saved);
        }
    }
}
