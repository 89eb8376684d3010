/*
 * Drives the workflow detail screen. Prepare takes the workflow and builds one GroupViewModel per
 * WorkflowGroup; Initialize then starts the pin image load and reads the history. LoadHistory
 * rebuilds the history filters from the fetched items and then sets HistoryItems.
 * FilteredHistoryItems is recomputed on every read from those items, the filters and the sort
 * flag. Popovers and modals receive this instance and call back into it, and the impact properties
 * write to the workflow entity and save it in the background.
 */
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities.Workflow;
using LannoDor.Core.Enums.Workflow;
using LannoDor.Core.Extensions;
using LannoDor.Core.Helpers;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Core.ViewModels.Workflows.Entities;
using LannoDor.Core.ViewModels.Workflows.Groups;
using LannoDor.Core.ViewModels.Workflows.Modals;
using LannoDor.Core.ViewModels.Workflows.Popovers;

namespace LannoDor.Core.ViewModels.Workflows
{
    /// <summary>
    /// A workflow: its details in groups, and its history sorted by date and filtered.
    /// </summary>
    public class WorkflowDetailViewModel : BaseViewModel, IMvxViewModel<WorkflowViewModel>
    {
        private readonly WorkflowService _workflowService;
        private readonly IMvxNavigationService _navigationService;
        private WorkflowTabs _selectedTab;
        private bool _isHistorySortedByDateAscending;
        private List<WorkflowHistoryItem> _historyItems = new();
        private List<WorkflowFilterItemViewModel> _historyFilters = new();

        public WorkflowDetailViewModel(WorkflowService workflowService, DocumentService documentService, IMvxNavigationService navigationService)
        {
            _workflowService = workflowService;
            _navigationService = navigationService;
            ToggleHistorySortCommand = new MvxCommand(() =>
            {
                IsHistorySortedByDateAscending = !IsHistorySortedByDateAscending;
                // FilteredHistoryItems is computed, so bindings must be told it changed whenever
                // the sort flips.
                RaisePropertyChanged(nameof(FilteredHistoryItems));
            });
            // Raises nothing itself; it relies on the handlers that LoadHistory attaches to each
            // filter's PropertyChanged.
            ClearHistoryFiltersCommand = new MvxCommand(() => HistoryFilters.ForEach(f => f.Clear()));
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
            // The first argument is the parameter handed to the popover's Prepare (this screen
            // here, the filter list for ShowHistoryFiltersCommand); the last is this screen.
            ShowMenuCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<WorkflowDetailMenuViewModel, WorkflowDetailViewModel>(this, view, this));
            ShowHistoryMenuCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<WorkflowHistoryMenuViewModel, WorkflowDetailViewModel>(this, view, this));
            ShowJumpToMenuCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<WorkflowJumpToMenuViewModel, WorkflowDetailViewModel>(this, view, this));
            ShowStatusInfoCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<WorkflowStatusInfoViewModel, WorkflowDetailViewModel>(this, view, this));
            ShowItemMenuCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<WorkflowItemMenuViewModel, WorkflowDetailViewModel>(this, view, this));
            ShowHistoryFiltersCommand = new MvxAsyncCommand<object>(view =>
                _navigationService.ShowPopover<WorkflowHistoryItemsFiltersViewModel, List<WorkflowFilterItemViewModel>>(HistoryFilters, view, this));
            // The history is read again once the popup has closed, when it saved something.
            EditReferenceNumberCommand = new MvxAsyncCommand(async () =>
            {
                if (await _navigationService.Navigate<ReferenceNumberViewModel, WorkflowViewModel, bool>(Workflow))
                {
                    await LoadHistory();
                }
            });
            AttachFilesCommand = new MvxAsyncCommand(async () =>
            {
                if (await _navigationService.Navigate<WorkflowSelectFileViewModel, WorkflowViewModel, bool>(Workflow))
                {
                    await LoadHistory();
                }
            });
            // The pin's plan opens in the viewer at the pin's page.
            OpenPinCommand = new MvxAsyncCommand(async () =>
            {
                // PinDocumentId must have a value here; if no document is found, the command ends
                // without navigating.
                var document = documentService.GetDocument(Workflow.Workflow.PinDocumentId.Value);
                if (document == null)
                    return;
                var viewer = Mvx.IoCProvider.IoCConstruct<DocumentViewerViewModel>();
                await _navigationService.Navigate(viewer, document);
                // The page is changed only after navigation has completed, so it applies to the
                // viewer now shown.
                viewer.ChangeOnSwipePage.Execute(Workflow.Workflow.PinPageIndex);
            });
        }

        public WorkflowViewModel Workflow { get; private set; }

        public List<GroupViewModel> Groups { get; private set; }

        public WorkflowTabs SelectedTab
        {
            get => _selectedTab;
            set => SetProperty(ref _selectedTab, value);
        }

        public List<WorkflowHistoryItem> HistoryItems
        {
            get => _historyItems;
            private set
            {
                // Raises FilteredHistoryItems rather than HistoryItems itself, because the
                // filtered list is derived from this one.
                _historyItems = value;
                RaisePropertyChanged(nameof(FilteredHistoryItems));
            }
        }

        public List<WorkflowFilterItemViewModel> HistoryFilters
        {
            get => _historyFilters;
            private set => SetProperty(ref _historyFilters, value);
        }

        public bool IsHistorySortedByDateAscending
        {
            get => _isHistorySortedByDateAscending;
            private set => SetProperty(ref _isHistorySortedByDateAscending, value);
        }

        public List<WorkflowHistoryItem> FilteredHistoryItems
        {
            get
            {
                // An item stays only when every filter matches it. A new list is built on each
                // read, ordered by Date, newest first unless the ascending flag is set.
                var items = HistoryItems.Where(h => HistoryFilters.All(f => f.Matches(h)));
                return (IsHistorySortedByDateAscending ? items.OrderBy(h => h.Date) : items.OrderByDescending(h => h.Date)).ToList();
            }
        }

        /// <summary>
        /// Edited through WorkflowImpactConverter; a change is saved.
        /// </summary>
        public decimal? CostImpact
        {
            get => Workflow.Workflow.CostImpact;
            // The setter keeps the other impact at its current value and lets SaveImpact decide
            // whether anything changed.
            set => SaveImpact(value, Workflow.Workflow.ScheduleImpact);
        }

        public decimal? ScheduleImpact
        {
            get => Workflow.Workflow.ScheduleImpact;
            set => SaveImpact(Workflow.Workflow.CostImpact, value);
        }

        public ICommand ToggleHistorySortCommand { get; }

        public ICommand ClearHistoryFiltersCommand { get; }

        public ICommand ShowMenuCommand { get; }

        public ICommand ShowHistoryMenuCommand { get; }

        public ICommand ShowJumpToMenuCommand { get; }

        public ICommand ShowStatusInfoCommand { get; }

        public ICommand ShowItemMenuCommand { get; }

        public MvxAsyncCommand<object> ShowHistoryFiltersCommand { get; }

        public MvxAsyncCommand EditReferenceNumberCommand { get; }

        public MvxAsyncCommand AttachFilesCommand { get; }

        public ICommand OpenPinCommand { get; }

        public ICommand CloseCommand { get; }

        public void Prepare(WorkflowViewModel parameter)
        {
            Workflow = parameter;
            // One group per WorkflowGroup value, in enum order; a value named Summary would take
            // its title from the key workflow_group_summary. This must run before Initialize,
            // which reads Workflow.
            Groups = Enum.GetValues<WorkflowGroup>()
                .Select(g => new GroupViewModel(g, Localize("workflow_group_" + g.ToString().ToLowerInvariant()), Workflow, this))
                .ToList();
        }

        public override async Task Initialize()
        {
            if (Workflow.Workflow.PinPageImageFileId != null)
            {
                // Not awaited, so the history loads while the image is fetched; PinImagePath is
                // set when the file arrives.
                LoadPinImage().FireAndForget();
            }

            await LoadHistory();
        }

        public async Task LoadHistory()
        {
            var history = await _workflowService.GetHistory(Workflow.Workflow.Id);
            var items = history.Cast<object>().ToList();
            // Filters are rebuilt from the new items on every load, so choices made in the
            // previous filters are dropped. The items are cast to object because the filter takes
            // an untyped list and untyped selectors.
            HistoryFilters = new List<WorkflowFilterItemViewModel>
            {
                new(Localize("workflow_history_action"), items, h => ((WorkflowHistoryItem)h).Action.ToString(),
                    action => Localize("workflow_history_" + action.ToLowerInvariant())),
                new(Localize("workflow_history_author"), items, h => ((WorkflowHistoryItem)h).AuthorName, author => author)
            };
            HistoryFilters.ForEach(f => f.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(FilteredHistoryItems)));
            // Set last, after the filters exist, because its setter raises FilteredHistoryItems,
            // which reads them.
            HistoryItems = history;
        }

        private async Task LoadPinImage() => Workflow.PinImagePath = await _workflowService.GetFile(Workflow.Workflow.PinPageImageFileId);

        private void SaveImpact(decimal? cost, decimal? schedule)
        {
            var workflow = Workflow.Workflow;
            // The old text is captured before the entity changes, and the new text uses the same
            // format: cost 1200 with schedule 5 gives "1200 / 5", and a null cost gives " / 5".
            var old = $"{workflow.CostImpact} / {workflow.ScheduleImpact}";
            // Two nulls compare equal here, so rewriting the same values, null or not, returns
            // without a save.
            if (workflow.CostImpact == cost && workflow.ScheduleImpact == schedule)
            {
                return;
            }

            workflow.CostImpact = cost;
            workflow.ScheduleImpact = schedule;
            RaisePropertyChanged(nameof(CostImpact));
            RaisePropertyChanged(nameof(ScheduleImpact));
            // The entity is already updated in memory; the save is not awaited, so its outcome
            // never reaches this setter.
            _workflowService.Save(workflow, HistoryFieldAction.ImpactChanged, old, $"{cost} / {schedule}").FireAndForget();
        }
    }
}
