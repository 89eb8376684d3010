/*
 * Builds the filter items from an IssueFilter and the project's lookups, and edits that filter in
 * place. Load records both and lists, in order, one switch per status, the overdue switch, then
 * buttons for each type, category and assignee; each item starts selected when its value is in the
 * filter. Toggling an item updates the filter and calls RaiseChanged.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.Models;
using LannoDor.Core.ViewModels.Filters;
using LannoDor.Core.ViewModels.IssueTracking;
using MvvmCross.Commands;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// The issue filters: a switch per status and for overdue issues, then a button per type,
    /// category and assignee of the project. Each change updates Filter, which tells its owner.
    /// </summary>
    public class IssuesFilterViewModel : BaseViewModel
    {
        private IssueLookups _lookups = new();

        public IssuesFilterViewModel()
        {
            // Reset clears the filter's choices, and Load then rebuilds the items with the kept
            // lookups so that their selected states match.
            ResetCommand = new MvxCommand(() =>
            {
                Filter.Reset();
                Load(Filter, _lookups);
            });
        }

        public IssueFilter Filter { get; private set; } = new();

        public IReadOnlyList<FilterItemViewModel> Filters { get; private set; } = new List<FilterItemViewModel>();

        public MvxCommand ResetCommand { get; }

        protected void Load(IssueFilter filter, IssueLookups lookups)
        {
            Filter = filter;
            _lookups = lookups;
            var items = Enum.GetValues<IssueStatus>().Select(s => Item(s.ToString(), true, filter.Statuses, s)).ToList();
            items.Add(new FilterItemViewModel(Strings.issue_filter_overdue, true, filter.OnlyOverdue, selected =>
            {
                filter.OnlyOverdue = selected;
                filter.RaiseChanged();
            }));
            items.AddRange(lookups.Types.Select(t => Item(t.Name, false, filter.TypeIds, t.Id)));
            items.AddRange(lookups.Categories.Select(c => Item(c.Name, false, filter.CategoryIds, c.Id)));
            items.AddRange(lookups.Assignees.Select(a => Item(a.Name, false, filter.AssigneeIds, a.Id)));
            Filters = items;
            RaisePropertyChanged(nameof(Filters));
        }

        private FilterItemViewModel Item<T>(string name, bool isSwitch, HashSet<T> chosen, T value) =>
            new(name, isSwitch, chosen.Contains(value), selected =>
            {
                // The set belongs to the filter, so the owner sees the change at once. Adding a
                // value already present, or removing a missing one, has no effect.
                if (selected)
                    chosen.Add(value);
                else
                    chosen.Remove(value);
                Filter.RaiseChanged();
            });
    }
}
