/*
 * Holds a fixed list of suggestions and shows those whose text contains the search query, ignoring
 * case. Choosing one through AddSelectedValueCommand stores it as SelectedSuggestion, which hides
 * the list, and then passes it to the callback.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// A single value typed or picked among suggestions matching what is typed; the chosen value
    /// goes to onSelected (null when cleared).
    /// </summary>
    public class SuggestionsViewModel : MvxNotifyPropertyChanged
    {
        private readonly IReadOnlyList<ISuggestion> _suggestions;
        private ISuggestion _selectedSuggestion;
        private string _searchQuery;

        public SuggestionsViewModel(IEnumerable<ISuggestion> suggestions, ISuggestion selected, Action<NewItemFromSuggestionViewModel> onSelected)
        {
            // The suggestions are copied once, so each later filter runs over this fixed list.
            _suggestions = suggestions.ToList();
            _selectedSuggestion = selected;
            AddSelectedValueCommand = new MvxCommand<NewItemFromSuggestionViewModel>(value =>
            {
                SelectedSuggestion = value;
                onSelected?.Invoke(value);
            });
        }

        public ISuggestion SelectedSuggestion
        {
            get => _selectedSuggestion;
            private set
            {
                // HideSuggestions is derived from the selection, so it is raised only when the
                // selection really changes.
                if (SetProperty(ref _selectedSuggestion, value))
                    RaisePropertyChanged(nameof(HideSuggestions));
            }
        }

        /// <summary>
        /// No suggestions while a value is chosen.
        /// </summary>
        public bool HideSuggestions => SelectedSuggestion != null;

        public IEnumerable<ISuggestion> FilteredSuggestions =>
            _suggestions.Where(s => string.IsNullOrEmpty(_searchQuery) || s.Text.Contains(_searchQuery, StringComparison.OrdinalIgnoreCase)).ToList();

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                // The filtered list is rebuilt on each read, so a query change tells bindings to
                // read it again.
                if (SetProperty(ref _searchQuery, value))
                    RaisePropertyChanged(nameof(FilteredSuggestions));
            }
        }

        public ICommand AddSelectedValueCommand { get; }
    }
}
