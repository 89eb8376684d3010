/*
 * Loads a project's daily reports through the report service and groups them into Monday-started
 * weeks for display. The project arrives in Prepare, and MvvmCross runs Prepare before Initialize,
 * so Load has Project.Id to query with. Initialize does the first load, and ViewWillAppear reloads
 * on later appearances. The filter popover receives this instance and calls ApplyFilters, which
 * stores the filters and reloads. Add opens the create modal and, when it returns a saved report,
 * reloads before opening that report.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Models;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.DailyReports.Entities;
using LannoDor.Core.ViewModels.DailyReports.Modals;
using LannoDor.Core.ViewModels.DailyReports.Popovers;
using LannoDor.Core.Extensions;

namespace LannoDor.Core.ViewModels.DailyReports
{
    /// <summary>
    /// A project's daily reports by week, newest first, filtered by date.
    /// </summary>
    public class DailyReportListViewModel : BaseViewModel, IMvxViewModel<Project>
    {
        private readonly IDailyReportService _service;
        private readonly IMvxNavigationService _navigation;
        private List<DailyReportWeekGroupViewModel> _weekGroups = new();
        private DailyReportFilters _filters = new();

        public DailyReportListViewModel(IDailyReportService service, IMvxNavigationService navigation)
        {
            _service = service;
            _navigation = navigation;
            // A null row makes the command unable to execute; otherwise the detail page receives
            // the row's underlying report.
            SelectDailyReportCommand = new MvxAsyncCommand<DailyReportViewModel>(
                row => _navigation.Navigate<DailyReportDetailViewModel, DailyReport>(row.Report), row => row != null);
            AddCommand = new MvxAsyncCommand(Add);
            // The popover is anchored on the passed view and gets this list as its parameter,
            // which it later uses to call ApplyFilters.
            ShowFiltersCommand = new MvxAsyncCommand<object>(view =>
                _navigation.ShowPopover<DailyReportListFilterViewModel, DailyReportListViewModel>(this, view, this));
            RefreshCommand = new MvxAsyncCommand(Load);
            CloseCommand = new MvxAsyncCommand(() => _navigation.Close(this));
        }

        public Project Project { get; private set; }

        public DailyReportFilters Filters
        {
            get => _filters;
            private set
            {
                SetProperty(ref _filters, value);
                // IsFiltered is computed from Filters and has no setter of its own, so its change
                // is raised here along with Filters.
                RaisePropertyChanged(nameof(IsFiltered));
            }
        }

        public bool IsFiltered => !Filters.IsEmpty;

        public List<DailyReportWeekGroupViewModel> WeekGroups
        {
            get => _weekGroups;
            private set => SetProperty(ref _weekGroups, value);
        }

        public MvxAsyncCommand<DailyReportViewModel> SelectDailyReportCommand { get; }

        public MvxAsyncCommand AddCommand { get; }

        public MvxAsyncCommand<object> ShowFiltersCommand { get; }

        public MvxAsyncCommand RefreshCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(Project project) => Project = project;

        public override Task Initialize() => Load();

        /// <summary>
        /// Back from a report, the list shows what changed there.
        /// </summary>
        public override void ViewWillAppear(bool isNew = false)
        {
            // Initialize covers the first appearance. Later appearances, such as returning from a
            // report's detail, start a refresh without awaiting it.
            if (!isNew)
                RefreshCommand.Execute(null);
        }

        public Task ApplyFilters(DailyReportFilters filters)
        {
            Filters = filters;
            return Load();
        }

        private async Task Load()
        {
            var reports = await _service.GetReports(Project.Id, Filters);
            // LINQ GroupBy keeps the service's order: weeks appear in the order their first report
            // arrives, and reports keep their order within a week. Reports dated the Wednesday and
            // the Friday of one week share the same Monday key.
            WeekGroups = reports.GroupBy(r => DailyReportWeekGroupViewModel.WeekStartOf(r.Date))
                .Select(week => new DailyReportWeekGroupViewModel(week.Key, week.Select(r => new DailyReportViewModel(r)).ToList()))
                .ToList();
        }

        private async Task Add()
        {
            var created = await _navigation.Navigate<CreateOrEditDailyReportViewModel, DailyReport, DailyReport>(new DailyReport { ProjectId = Project.Id });
            // Null means the create modal was closed without saving, so nothing reloads.
            if (created == null)
                return;
            // Reloading first puts the new report in the list before its detail opens on top.
            await Load();
            await _navigation.Navigate<DailyReportDetailViewModel, DailyReport>(created);
        }
    }
}
