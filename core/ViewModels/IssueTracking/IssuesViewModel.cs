/*
 * Shows a project's issues. Load reads the issues and lookups and wraps each issue in a row, then
 * ApplyFilter keeps the rows that match Filter in _visible and raises every property, so the eight
 * fixed orders are computed again from it. A filter change, a refresh, reappearing on top, and a
 * saved issue coming back from the detail or the create flow each lead back to Load or
 * ApplyFilter. Sorting and GroupByStatus only choose which order the view shows and which one
 * Export uses.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.Models;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.IssueTracking.Modals;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Extensions;
using System.ComponentModel;

namespace LannoDor.Core.ViewModels.IssueTracking
{
    /// <summary>
    /// The issues of a project that pass the filter, sorted by number or due date and grouped by
    /// status or not. The view picks one of the eight orders by Sorting and GroupByStatus.
    /// </summary>
    public class IssuesViewModel : BaseViewModel, IMvxViewModel<Guid>
    {
        private readonly IssueService _issueService;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Starts at IssueSorting.Default; each sort command replaces it with a new IssueSorting,
        /// which also raises the visibility flags.
        /// </summary>
        private IssueSorting _sorting = IssueSorting.Default;
        private bool _groupByStatus = true;
        /// <summary>
        /// The filtered rows in load order; every sorted list is built from this on each read.
        /// </summary>
        private List<IssueItemViewModel> _visible = new();

        public IssuesViewModel(IssueService issueService, IMvxNavigationService navigationService)
        {
            _issueService = issueService;
            _navigationService = navigationService;
            // Each Filter.Changed runs the filter again over the rows already loaded, without
            // reading the service.
            Filter.Changed += (_, _) => ApplyFilter();

            RefreshCommand = new MvxAsyncCommand(Load);
            // A new issue starts as a draft holding only the project id; the category step and
            // then the detail get it, and the list reloads only if the chain returns a saved
            // issue.
            CreateIssueCommand = new MvxAsyncCommand(() => LoadWhenSaved(_navigationService.Navigate<IssueSelectCategoryViewModel, Issue, Issue>(new Issue { ProjectId = ProjectId })));
            OpenIssueCommand = new MvxAsyncCommand<IssueItemViewModel>(item => LoadWhenSaved(_navigationService.Navigate<IssueDetailViewModel, Issue, Issue>(item.Issue)));
            // A tap on Number while Number is descending gives Number ascending, and a third tap
            // gives descending again; a tap on DueDate from either Number order starts at DueDate
            // descending.
            SortByNumberCommand = new MvxCommand(() => Sort(IssueSortMethod.Number));
            SortByDueDateCommand = new MvxCommand(() => Sort(IssueSortMethod.DueDate));
            ShowFilterCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<IssuesListFilterViewModel, IssuesViewModel>(this, view, this));
            ShowSourceFilterCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<IssuesSourceFilterViewModel, IssuesViewModel>(this, view, this));
            // Export gets the filtered issues in the order and grouping the list shows, with the
            // current lookups.
            ExportCommand = new MvxAsyncCommand(() =>
                _navigationService.Navigate<IssuesExportViewModel, IssueExportRequest>(new IssueExportRequest(Shown.Select(i => i.Issue).ToList(), Lookups)));
            EditListsCommand = new MvxAsyncCommand(() => _navigationService.Navigate<EditIssueListModalViewModel, Guid>(ProjectId));
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public Guid ProjectId { get; private set; }

        public IssueFilter Filter { get; } = new();

        public IssueLookups Lookups { get; private set; } = new();

        /// <summary>
        /// Every issue of the project, filtered or not.
        /// </summary>
        public IReadOnlyList<IssueItemViewModel> AllIssues { get; private set; } = new List<IssueItemViewModel>();

        public IssueSorting Sorting
        {
            get => _sorting;
            set => SetProperty(ref _sorting, value);
        }

        public bool GroupByStatus
        {
            get => _groupByStatus;
            set => SetProperty(ref _groupByStatus, value);
        }

        /// <summary>
        /// Each of the eight lists is built anew on each read, so the view can bind one per order.
        /// </summary>
        public IReadOnlyList<IssueItemViewModel> NoGroupDueDateDescending => Sorted(false, IssueSortMethod.DueDate, IssueSortDirection.Descending);
        public IReadOnlyList<IssueItemViewModel> NoGroupNumberDescending => Sorted(false, IssueSortMethod.Number, IssueSortDirection.Descending);
        public IReadOnlyList<IssueItemViewModel> WithGroupDueDateDescending => Sorted(true, IssueSortMethod.DueDate, IssueSortDirection.Descending);
        public IReadOnlyList<IssueItemViewModel> WithGroupNumberDescending => Sorted(true, IssueSortMethod.Number, IssueSortDirection.Descending);
        public IReadOnlyList<IssueItemViewModel> NoGroupDueDateAscending => Sorted(false, IssueSortMethod.DueDate, IssueSortDirection.Ascending);
        public IReadOnlyList<IssueItemViewModel> NoGroupNumberAscending => Sorted(false, IssueSortMethod.Number, IssueSortDirection.Ascending);
        public IReadOnlyList<IssueItemViewModel> WithGroupDueDateAscending => Sorted(true, IssueSortMethod.DueDate, IssueSortDirection.Ascending);
        public IReadOnlyList<IssueItemViewModel> WithGroupNumberAscending => Sorted(true, IssueSortMethod.Number, IssueSortDirection.Ascending);

        public MvxAsyncCommand RefreshCommand { get; }
        public MvxAsyncCommand CreateIssueCommand { get; }
        public MvxAsyncCommand<IssueItemViewModel> OpenIssueCommand { get; }
        public MvxCommand SortByNumberCommand { get; }
        public MvxCommand SortByDueDateCommand { get; }
        public MvxAsyncCommand<object> ShowFilterCommand { get; }
        public MvxAsyncCommand<object> ShowSourceFilterCommand { get; }
        public MvxAsyncCommand ExportCommand { get; }
        public MvxAsyncCommand EditListsCommand { get; }
        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(Guid projectId) => ProjectId = projectId;

        public override Task Initialize() => Load();

        /// <summary>
        /// Back on top after a screen that disabled it closed: the list is read again.
        /// </summary>
        public override void ViewWillAppear(bool isNew = false)
        {
            // Only a reappearance reloads, since the first load comes from Initialize; Execute
            // starts the load without waiting for it.
            if (!isNew)
                RefreshCommand.Execute();
        }

        private async Task Load()
        {
            // The lookups request starts before the issues are awaited, so both are read at the
            // same time; both finish before any row is built.
            var lookups = _issueService.GetLookups(ProjectId);
            var issues = await _issueService.GetIssues(ProjectId);
            Lookups = await lookups;
            // Rows are rebuilt so their names follow the new lookups.
            AllIssues = issues.Select(i => new IssueItemViewModel(i, Lookups)).ToList();
            ApplyFilter();
        }

        /// <summary>
        /// The list is read again once the issue detail opened closes, if it saved the issue.
        /// </summary>
        private async Task LoadWhenSaved(Task<Issue> detail)
        {
            // Waits until the detail closes; a null result means nothing was saved, and the list
            // stays as it is.
            if (await detail != null)
                await Load();
        }

        private void ApplyFilter()
        {
            _visible = AllIssues.Where(i => Filter.Matches(i.Issue)).ToList();
            // Raising every property refreshes all eight lists and the four visibility flags from
            // the new _visible.
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// A second tap on the current order reverses it.
        /// </summary>
        private void Sort(IssueSortMethod method) =>
            Sorting = new IssueSorting(method, Sorting.SortMethod == method && Sorting.SortDirection == IssueSortDirection.Descending
                ? IssueSortDirection.Ascending
                : IssueSortDirection.Descending);

        /// <summary>
        /// The issues as the list shows them, in the order of Sorting and GroupByStatus.
        /// </summary>
        private IReadOnlyList<IssueItemViewModel> Shown => Sorted(GroupByStatus, Sorting.SortMethod, Sorting.SortDirection);

        /// <summary>
        /// Sorts by number, or by due date and then number, reverses the whole sequence for
        /// descending, and groups by status in the enum order of IssueStatus. Example: #1 and #2
        /// due the same day and #3 without a date: ascending by due date gives 1, 2, 3; descending
        /// gives 3, 2, 1, so undated issues come first.
        /// </summary>
        private IReadOnlyList<IssueItemViewModel> Sorted(bool grouped, IssueSortMethod method, IssueSortDirection direction)
        {
            // An issue without a due date counts as due last; the stable sort by status keeps this order in each status.
            var sorted = method == IssueSortMethod.DueDate
                ? _visible.OrderBy(i => i.DueDate ?? DateTime.MaxValue).ThenBy(i => i.Number)
                : _visible.OrderBy(i => i.Number);
            // Reverse also flips ties, so when descending, issues due on the same day list the
            // higher number first.
            var ordered = direction == IssueSortDirection.Descending ? sorted.Reverse() : sorted;
            return (grouped ? ordered.OrderBy(i => i.Status) : ordered).ToList();
        }

        /// <summary>
        /// Whether the view shows this grouped list; the hidden ones stop following their source.
        /// </summary>
        public bool IsWithGroupDueDateDescendingShown => IsGroupedShown(IssueSortMethod.DueDate, IssueSortDirection.Descending);
        public bool IsWithGroupNumberDescendingShown => IsGroupedShown(IssueSortMethod.Number, IssueSortDirection.Descending);
        public bool IsWithGroupDueDateAscendingShown => IsGroupedShown(IssueSortMethod.DueDate, IssueSortDirection.Ascending);
        public bool IsWithGroupNumberAscendingShown => IsGroupedShown(IssueSortMethod.Number, IssueSortDirection.Ascending);

        /// <summary>
        /// A new order or grouping shows another list.
        /// </summary>
        public override async Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            await base.RaisePropertyChanged(changedArgs);
            // Each flag depends only on Sorting and GroupByStatus; the raises below go through
            // this same override with other names, so they don't set it off again.
            if (changedArgs.PropertyName is nameof(Sorting) or nameof(GroupByStatus))
            {
                await RaisePropertyChanged(nameof(IsWithGroupDueDateDescendingShown));
                await RaisePropertyChanged(nameof(IsWithGroupNumberDescendingShown));
                await RaisePropertyChanged(nameof(IsWithGroupDueDateAscendingShown));
                await RaisePropertyChanged(nameof(IsWithGroupNumberAscendingShown));
            }
        }

        /// <summary>
        /// True for exactly one of the four when grouped, and false for all of them when not.
        /// </summary>
        private bool IsGroupedShown(IssueSortMethod method, IssueSortDirection direction) =>
            GroupByStatus && Sorting.SortMethod == method && Sorting.SortDirection == direction;
    }
}
