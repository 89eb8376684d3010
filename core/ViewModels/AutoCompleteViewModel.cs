/*
 * Keeps a tag list with a type-ahead. SearchQuery drives which suggestions show, and AddTagCommand
 * appends a tag and clears the query, which hides the suggestions again.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using LannoDor.Core.Interfaces;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// Tags typed or picked among suggestions matching what is typed; a tag is added once.
    /// </summary>
    public class AutoCompleteViewModel : MvxNotifyPropertyChanged
    {
        private readonly IReadOnlyList<ISuggestion> _suggestions;
        private string _searchQuery;

        public AutoCompleteViewModel(IEnumerable<ISuggestion> suggestions, IEnumerable<ITag> tags = null)
        {
            _suggestions = suggestions.ToList();
            Tags = new ObservableCollection<ITag>(tags ?? Enumerable.Empty<ITag>());
            AddTagCommand = new MvxCommand<ResourceViewModel>(tag =>
            {
                // Blank texts and texts already in the list, compared case-insensitively, are
                // skipped; the query is cleared either way.
                if (!string.IsNullOrWhiteSpace(tag?.Text) && !Tags.Any(t => string.Equals(t.Text, tag.Text, StringComparison.OrdinalIgnoreCase)))
                    Tags.Add(tag);
                SearchQuery = null;
            });
        }

        public ObservableCollection<ITag> Tags { get; }

        /// <summary>
        /// Suggestions show only while something is typed.
        /// </summary>
        public bool HideSuggestions => string.IsNullOrWhiteSpace(_searchQuery);

        /// <summary>
        /// Recomputed on every read. With the query "wal", the suggestions "Wall" and "Drywall"
        /// both match, but "Wall" drops out once a tag "wall" exists.
        /// </summary>
        public IEnumerable<ISuggestion> FilteredSuggestions =>
            _suggestions.Where(s => !HideSuggestions && s.Text.Contains(_searchQuery, StringComparison.OrdinalIgnoreCase)
                && !Tags.Any(t => string.Equals(t.Text, s.Text, StringComparison.OrdinalIgnoreCase))).ToList();

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                // SetProperty returns false for an unchanged value, so the dependent notifications
                // fire only on a real change.
                if (!SetProperty(ref _searchQuery, value))
                    return;
                RaisePropertyChanged(nameof(HideSuggestions));
                RaisePropertyChanged(nameof(FilteredSuggestions));
            }
        }

        public ICommand AddTagCommand { get; }
    }
}
