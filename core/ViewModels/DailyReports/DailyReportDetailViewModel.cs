/*
 * Shows a daily report and routes every change through Report. Each command either saves a clone
 * through the report service or opens a page that returns a report, and a returned report replaces
 * Report. Setting Report rebuilds the groups and sections and raises every property, so bindings
 * read the new report. Row changes edit a clone and save it at once; notes and similar edits
 * change Report in place until SaveCommand sends a clone. A refused change keeps the current
 * report and shows its message in Error.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Enums.DailyReport;
using LannoDor.Core.Extensions;
using LannoDor.Core.Models;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.DailyReports.Groups;
using LannoDor.Core.ViewModels.DailyReports.Modals;
using LannoDor.Core.ViewModels.DailyReports.Popovers;

namespace LannoDor.Core.ViewModels.DailyReports
{
    /// <summary>
    /// A daily report: its sections by group, weather and notes. Changes to comments, "none"
    /// marks, weather and notes are kept until saved; rows are saved as they are added, edited or
    /// deleted.
    /// </summary>
    public class DailyReportDetailViewModel : BaseViewModel, IMvxViewModel<DailyReport>
    {
        private readonly IDailyReportService _service;
        private readonly IMvxNavigationService _navigation;
        private DailyReport _report;
        private List<GroupViewModel> _groups = new();
        private bool _shouldExpandAll = true;
        private string _error;

        public DailyReportDetailViewModel(IDailyReportService service, IMvxNavigationService navigation)
        {
            _service = service;
            _navigation = navigation;
            // The service gets a clone, and Report is replaced only by what the service returns.
            SaveCommand = new MvxAsyncCommand(() => Change(() => _service.Save(Report.Clone())));
            SubmitCommand = new MvxAsyncCommand(Submit);
            ApproveCommand = new MvxAsyncCommand(() => Review(true));
            RejectCommand = new MvxAsyncCommand(() => Review(false));
            EditCommand = new MvxAsyncCommand(Edit);
            DeleteCommand = new MvxAsyncCommand(Delete);
            CloseCommand = new MvxAsyncCommand(() => _navigation.Close(this));
            ShowMenuCommand = new MvxAsyncCommand<object>(view => _navigation.ShowPopover<DailyReportDetailMenuViewModel, DailyReportDetailViewModel>(this, view, this));
            ShowAddMenuCommand = new MvxAsyncCommand<object>(view => _navigation.ShowPopover<DailyReportAddMenuViewModel, DailyReportDetailViewModel>(this, view, this));
            ShowJumpToCommand = new MvxAsyncCommand<object>(view => _navigation.ShowPopover<DailyReportJumpToMenuViewModel, DailyReportDetailViewModel>(this, view, this));
        }

        public DailyReport Report
        {
            get => _report;
            private set
            {
                _report = value;
                // One group for each DailyReportGroup value, each holding the item sections mapped
                // to it. New section view models are built on every set, so none keep reading a
                // replaced report.
                Groups = Enum.GetValues<DailyReportGroup>().Select(group => new GroupViewModel(group,
                    Localize("daily_report_group_" + group.ToString().ToLowerInvariant()),
                    DailyReportSectionExtensions.ItemSections.Where(s => s.ToDailyReportGroup() == group)
                        .Select(s => new SectionViewModel(this, s, Localize("daily_report_section_" + s.ToString().ToLowerInvariant()))).ToList())).ToList();
                // Raises every property, so derived values such as CanEdit, StatusText and the
                // maximums are read again from the new report.
                RaiseAllPropertiesChanged();
            }
        }

        public List<GroupViewModel> Groups
        {
            get => _groups;
            private set => SetProperty(ref _groups, value);
        }

        public IEnumerable<SectionViewModel> Sections => Groups.SelectMany(g => g.Sections);

        /// <summary>
        /// Rows can be changed only in draft or rejected reports; a submitted report can only be
        /// reviewed.
        /// </summary>
        public bool CanEdit => Report.Status is ReportStatus.Draft or ReportStatus.Rejected;

        public bool CanReview => Report.Status == ReportStatus.Submitted;

        public string StatusText => Localize("daily_report_status_" + Report.Status.ToString().ToLowerInvariant());

        public List<WeatherReading> Weather => Report.Weather;

        /// <summary>
        /// DefaultIfEmpty makes a report with no readings give 0 instead of throwing; readings 12.5
        /// and 18 give 18.
        /// </summary>
        public double MaxTemperature => Weather.Select(w => w.Temperature).DefaultIfEmpty().Max();

        public double MaxWindSpeed => Weather.Select(w => w.WindSpeed).DefaultIfEmpty().Max();

        public string Notes
        {
            get => Report.Notes;
            set
            {
                // Changed in place on the current report; SaveCommand then sends it.
                Report.Notes = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The section list expands or collapses every group when this is set, also to the same
        /// value.
        /// </summary>
        public bool ShouldExpandAll
        {
            get => _shouldExpandAll;
            set
            {
                // There is no equality check, so setting the same value raises the change again
                // and the list reapplies it.
                _shouldExpandAll = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Why the last change was refused; null when it was not.
        /// </summary>
        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand SubmitCommand { get; }

        public MvxAsyncCommand ApproveCommand { get; }

        public MvxAsyncCommand RejectCommand { get; }

        public MvxAsyncCommand EditCommand { get; }

        public MvxAsyncCommand DeleteCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public MvxAsyncCommand<object> ShowMenuCommand { get; }

        public MvxAsyncCommand<object> ShowAddMenuCommand { get; }

        public MvxAsyncCommand<object> ShowJumpToCommand { get; }

        public void Prepare(DailyReport report) => Report = report;

        /// <summary>
        /// Opens the addition page on a new row of the section, or on the row with the id.
        /// </summary>
        public async Task EditItem(DailyReportSection section, Guid? itemId)
        {
            // The addition page returns the saved report, or null on cancel, which leaves Report
            // unchanged.
            var saved = await _navigation.Navigate<DailyReportAdditionViewModel, (DailyReport, DailyReportSection, Guid?), DailyReport>((Report, section, itemId));
            if (saved != null)
                Report = saved;
        }

        /// <summary>
        /// Goes through ChangeItem, so the removal is saved at once.
        /// </summary>
        public Task DeleteItem(DailyReportSection section, Guid itemId) => ChangeItem(section, itemId, (items, item) => items.Remove(item));

        public Task ShowNotes(NotesCommandParams item) =>
            _navigation.ShowPopover<NotesViewModel, (DailyReportDetailViewModel, NotesCommandParams)>((this, item), item.OriginatingView, this);

        /// <summary>
        /// A row that is not found gives null notes.
        /// </summary>
        public string GetNotes(NotesCommandParams item) => Find(Report, item.DailyReportSection, item.Id)?.Notes;

        public Task SetNotes(NotesCommandParams item, string notes) => ChangeItem(item.DailyReportSection, item.Id, (_, found) => found.Notes = notes);

        private Task ChangeItem(DailyReportSection section, Guid itemId, Action<System.Collections.IList, ReportItem> change)
        {
            // Changes a clone and saves it at once; if no row has the id, the clone is saved
            // unchanged.
            var copy = Report.Clone();
            if (Find(copy, section, itemId) is { } item)
                change(copy.Items(section), item);
            return Change(() => _service.Save(copy));
        }

        private static ReportItem Find(DailyReport report, DailyReportSection section, Guid itemId) =>
            report.Items(section)?.Cast<ReportItem>().FirstOrDefault(i => i.Id == itemId);

        private async Task Submit()
        {
            // Submits only when the confirmation page returns true.
            if (await _navigation.Navigate<DailyReportConfirmViewModel, DailyReport, bool>(Report))
                await Change(() => _service.Submit(Report));
        }

        private async Task Review(bool approve)
        {
            // The review page returns the reviewed report, or null when dismissed.
            var reviewed = await _navigation.Navigate<DailyReportApproveRejectViewModel, (DailyReport, bool), DailyReport>((Report, approve));
            if (reviewed != null)
                Report = reviewed;
        }

        private async Task Edit()
        {
            var edited = await _navigation.Navigate<CreateOrEditDailyReportViewModel, DailyReport, DailyReport>(Report);
            if (edited != null)
                Report = edited;
        }

        private async Task Delete()
        {
            // Declining the dialog leaves the report untouched and the page open.
            if (!await Mvx.IoCProvider.Resolve<IAsyncAlert>().ShowSystem(Localize("daily_report_delete_title"),
                    Localize("daily_report_delete_message"), Localize("delete"), Localize("cancel")))
                return;
            // Exceptions from the deletion are not caught here, so the page closes only after it
            // succeeds.
            await _service.Delete(Report);
            await _navigation.Close(this);
        }

        private async Task Change(Func<Task<DailyReport>> change)
        {
            try
            {
                Error = null;
                // Report is replaced only when the change succeeds, and Error is cleared first, so
                // it always describes the latest attempt.
                Report = await change();
            }
            catch (InvalidOperationException e)
            {
                // The exception's message is used as a text key, as on the addition page.
                Error = Localize(e.Message);
            }
        }
    }
}
