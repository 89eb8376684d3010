using System.Collections.ObjectModel;
using LannoDor.Core.Interfaces;

namespace LannoDor.Core.Helpers
{
    /// <summary>
    /// Selection rules of the single- and multi-choice dropdowns; the options carry their own
    /// selected state.
    /// </summary>
    public static class DropdownSelection
    {
        /// <summary>
        /// The new single choice: option, or none when option is null.
        /// </summary>
        public static IDropdownItem Select(IDropdownItem current, IDropdownItem option)
        {
            if (current != null)
                current.IsSelected = false;
            if (option != null)
                option.IsSelected = true;
            return option;
        }

        public static IReadOnlyList<IDropdownItem> Named(ObservableCollection<IDropdownItem> selected) =>
            selected?.Where(i => !string.IsNullOrEmpty(i?.Name)).ToList() ?? new List<IDropdownItem>();

        /// <summary>
        /// The single name, or the names joined; null when nothing is selected.
        /// </summary>
        public static string Summary(IReadOnlyList<IDropdownItem> selected, Func<IDropdownItem, string> displayName) =>
            selected.Count == 0 ? null : string.Join(", ", selected.Select(displayName));

        public static IEnumerable<IDropdownItem> Filter(IEnumerable<IDropdownItem> source, string search, Func<IDropdownItem, string> displayName) =>
            (source ?? Enumerable.Empty<IDropdownItem>()).Where(i => i.IsActive &&
                (string.IsNullOrEmpty(search) || (displayName(i) ?? "").Contains(search, StringComparison.OrdinalIgnoreCase))).ToList();

        public static bool AreAllSelected(IEnumerable<IDropdownItem> items) => items.Any() && items.All(i => i.IsSelected);

        public static ObservableCollection<IDropdownItem> SelectedOf(IEnumerable<IDropdownItem> source) =>
            new((source ?? Enumerable.Empty<IDropdownItem>()).Where(i => i.IsSelected));

        public static void Toggle(IDropdownItem item)
        {
            if (item != null)
                item.IsSelected = !item.IsSelected;
        }

        /// <summary>
        /// Selects every item, or clears them all when all were selected.
        /// </summary>
        public static void ToggleAll(List<IDropdownItem> items)
        {
            if (items == null)
                return;
            var select = !AreAllSelected(items);
            items.ForEach(i => i.IsSelected = select);
        }
    }
}
