/*
 * Loads a project's workflows, builds filters over them and regroups the visible ones whenever a
 * filter or the group-by choice changes. Prepare must supply the project before Initialize runs
 * Load. Load fetches and wraps the workflows, rebuilds the filters and subscribes Regroup to each
 * of them. Regroup rebuilds Groups from _workflows, the filters and SelectedGroupBy. Refresh runs
 * the same Load, so filter choices reset on each refresh.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Enums.Workflow;
using LannoDor.Core.Extensions;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Workflows.Entities;
using LannoDor.Core.ViewModels.Workflows.Modals;

namespace LannoDor.Core.ViewModels.Workflows
{
    /// <summary>
    /// A project's workflows, filtered and grouped by the chosen option.
    /// </summary>
    public class WorkflowsViewModel : BaseViewModel, IMvxViewModel<Project>
    {
        private readonly WorkflowService _workflowService;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Wrapped workflows ordered by Number; Regroup reads this list and never calls the
        /// service.
        /// </summary>
        private List<WorkflowViewModel> _workflows = new();
        private List<GroupedWorkflowsViewModel> _groups = new();
        private List<WorkflowFilterItemViewModel> _filters = new();
        private WorkflowDropdownItem<WorkflowGroupBy> _selectedGroupBy;
        private Project _project;

        public WorkflowsViewModel(WorkflowService workflowService, IMvxNavigationService navigationService)
        {
            _workflowService = workflowService;
            _navigationService = navigationService;
            GroupByOptions = Enum.GetValues<WorkflowGroupBy>()
                .Select(g => new WorkflowDropdownItem<WorkflowGroupBy>(g, Localize("workflows_group_by_" + g.ToString().ToLowerInvariant())))
                .ToList();
            // Grouping starts by Status; the setter marks that option as selected.
            SelectedGroupBy = GroupByOptions.First(o => o.Value == WorkflowGroupBy.Status);
            SelectGroupByCommand = new MvxCommand<IDropdownItem>(option =>
            {
                // The can-execute check guarantees this cast succeeds.
                SelectedGroupBy = (WorkflowDropdownItem<WorkflowGroupBy>)option;
                Regroup();
            }, option => option is WorkflowDropdownItem<WorkflowGroupBy>);
            SelectionChangedCommand = new MvxAsyncCommand<WorkflowViewModel>(
                workflow => _navigationService.Navigate<WorkflowDetailViewModel, WorkflowViewModel>(workflow), workflow => workflow != null);
            ShowFiltersCommand = new MvxAsyncCommand<object>(
                view => _navigationService.ShowPopover<WorkflowFiltersViewModel, List<WorkflowFilterItemViewModel>>(Filters, view, this));
            RefreshCommand = new MvxAsyncCommand(Load);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public List<WorkflowDropdownItem<WorkflowGroupBy>> GroupByOptions { get; }

        public WorkflowDropdownItem<WorkflowGroupBy> SelectedGroupBy
        {
            get => _selectedGroupBy;
            private set
            {
                // The previous option is unmarked, so at most one option shows as selected. The
                // value must not be null, since it is marked here and later read by IsGrouped and
                // Regroup.
                if (_selectedGroupBy != null)
                {
                    _selectedGroupBy.IsSelected = false;
                }

                value.IsSelected = true;
                SetProperty(ref _selectedGroupBy, value);
                // IsGrouped is derived from the selection, so its change is raised here as well.
                RaisePropertyChanged(nameof(IsGrouped));
            }
        }

        public bool IsGrouped => SelectedGroupBy.Value != WorkflowGroupBy.None;

        public List<WorkflowFilterItemViewModel> Filters
        {
            get => _filters;
            private set => SetProperty(ref _filters, value);
        }

        public List<GroupedWorkflowsViewModel> Groups
        {
            get => _groups;
            private set => SetProperty(ref _groups, value);
        }

        public ICommand SelectGroupByCommand { get; }

        public MvxAsyncCommand<WorkflowViewModel> SelectionChangedCommand { get; }

        public ICommand ShowFiltersCommand { get; }

        public ICommand RefreshCommand { get; }

        public ICommand CloseCommand { get; }

        public void Prepare(Project parameter) => _project = parameter;

        public override Task Initialize() => Load();

        private async Task Load()
        {
            _workflows = (await _workflowService.GetWorkflows(_project.Id)).OrderBy(w => w.Number).Select(w => new WorkflowViewModel(w)).ToList();
            var items = _workflows.Cast<object>().ToList();
            // The first three filters take their values from the same Field used for grouping. The
            // pinned filter is a yes/no predicate, and only the assignee filter sets IsAssignee.
            Filters = new List<WorkflowFilterItemViewModel>
            {
                new(Localize("workflows_group_by_status"), items, w => Field(w, WorkflowGroupBy.Status), v => v),
                new(Localize("workflows_group_by_type"), items, w => Field(w, WorkflowGroupBy.Type), v => v),
                new(Localize("workflows_group_by_assignee"), items, w => Field(w, WorkflowGroupBy.Assignee), v => v) { IsAssignee = true },
                new(Localize("workflows_filter_pinned"), w => ((WorkflowViewModel)w).IsPinned)
            };
            // Every filter change rebuilds the groups from scratch.
            Filters.ForEach(f => f.PropertyChanged += (_, _) => Regroup());
            Regroup();
        }

        private void Regroup()
        {
            var groupBy = SelectedGroupBy.Value;
            // Workflows pass only when all filters match. Each is then keyed by the grouping
            // field, with a null field put under the localized no-value label, and the groups are
            // sorted by key: statuses Open, null and Closed give Closed, Open and the no-value
            // group placed by its text. With None, every key is "", so all visible workflows share
            // one group and IsGrouped is false.
            Groups = _workflows.Where(w => Filters.All(f => f.Matches(w)))
                .GroupBy(w => Field(w, groupBy) ?? Localize("workflows_no_value"))
                .OrderBy(g => g.Key)
                .Select(g => new GroupedWorkflowsViewModel(g.Key, g))
                .ToList();
        }

        private static string Field(object item, WorkflowGroupBy groupBy)
        {
            var workflow = ((WorkflowViewModel)item).Workflow;
            // Maps the grouping option to the workflow's field. Any other option, None included,
            // gives an empty string rather than null, so it never falls under the no-value label.
            return groupBy switch
            {
                WorkflowGroupBy.Status => workflow.Status,
                WorkflowGroupBy.Type => workflow.TypeName,
                WorkflowGroupBy.Assignee => workflow.AssigneeName,
                _ => string.Empty
            };
        }
    }
}
