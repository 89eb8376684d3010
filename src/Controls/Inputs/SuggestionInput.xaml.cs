/*
 * Provides a text entry that offers suggestions from a SuggestionsViewModel found in the
 * DataContext and records what the user picks or types. Typing copies the text into the view
 * model's SearchQuery. Property changes from the view model come back through the dispatcher to
 * open or close the suggestions popup and to show the selected suggestion. A choice is sent
 * through AddSelectedValueCommand as a NewItemFromSuggestionViewModel, either by clicking a
 * suggestion or by leaving the field with typed text. After that the entry is locked read-only and
 * a delete button appears; delete sends null and unlocks the entry.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MvvmCross;
using MvvmCross.Localization;
using LannoDor.Behaviors;
using LannoDor.Core.ViewModels;

namespace LannoDor.Controls.Inputs
{
    public partial class SuggestionInput : UserControl
    {
        /// <summary>
        /// Its callback passes the text to InputBoxEx.SetHintText on the entry.
        /// </summary>
        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.Register(
                nameof(Placeholder), typeof(string), typeof(SuggestionInput), new PropertyMetadata(null, OnPlaceholderChanged));

        /// <summary>
        /// The default of 2000 reaches the entry through the constructor, because callbacks don't
        /// run for default values.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(
                nameof(MaxLength), typeof(int), typeof(SuggestionInput), new PropertyMetadata(2000, OnMaxLengthChanged));

        /// <summary>
        /// The default of 5 rows caps the suggestion list at 5 * 34 = 170.
        /// </summary>
        public static readonly DependencyProperty MaxSuggestionRowsVisibleProperty = DependencyProperty.Register(
                nameof(MaxSuggestionRowsVisible), typeof(int), typeof(SuggestionInput), new PropertyMetadata(5, OnMaxSuggestionRowsVisibleChanged));

        public static readonly DependencyProperty TextForegroundProperty = DependencyProperty.Register(
                nameof(TextForeground), typeof(Brush), typeof(SuggestionInput), new PropertyMetadata(null));

        /// <summary>
        /// Kept so that the PropertyChanged handler can be detached when the DataContext changes.
        /// </summary>
        private SuggestionsViewModel _viewModel;
        private const double SuggestionRowHeight = 34d;

        /// <summary>
        /// Set when a suggestion is picked from the list, so that LostKeyboardFocus doesn't also
        /// save the typed text as a new suggestion.
        /// </summary>
        private bool _isSelectedFromList = false;

        public SuggestionInput()
        {
            InitializeComponent();
            // Set as a local value from Grey_800Brush; FindResource throws if that key can't be
            // resolved.
            TextForeground = (Brush)FindResource("Grey_800Brush");
            Entry.MaxLength = MaxLength;
            SuggestionsScroll.MaxHeight = SuggestionRowHeight * MaxSuggestionRowsVisible;

            // The localized placeholder is used only when an IoC provider exists and can resolve
            // the binder; otherwise Placeholder stays null. Setting it here runs
            // OnPlaceholderChanged.
            if (Mvx.IoCProvider?.CanResolve<IMvxLanguageBinder>() == true)
                Placeholder = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>().GetText("daily_report_placeholder_activity");

            DataContextChanged += OnDataContextChanged;
            // Closing the popup on unload keeps it from staying open after the control leaves the
            // tree.
            Unloaded += (_, _) => SuggestionsPopup.IsOpen = false;
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public int MaxSuggestionRowsVisible
        {
            get => (int)GetValue(MaxSuggestionRowsVisibleProperty);
            set => SetValue(MaxSuggestionRowsVisibleProperty, value);
        }

        public Brush TextForeground
        {
            get => (Brush)GetValue(TextForegroundProperty);
            set => SetValue(TextForegroundProperty, value);
        }

        private static void OnPlaceholderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => InputBoxEx.SetHintText(((SuggestionInput)d).Entry, e.NewValue as string);

        private static void OnMaxLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((SuggestionInput)d).Entry.MaxLength = (int)e.NewValue;

        private static void OnMaxSuggestionRowsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((SuggestionInput)d).SuggestionsScroll.MaxHeight = SuggestionRowHeight * (int)e.NewValue;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaches from the previous view model so that its changes no longer drive this
            // control.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;

            _viewModel = e.NewValue as SuggestionsViewModel;

            // Resetting first leaves an empty, editable field when the new context is not a
            // SuggestionsViewModel or has no selection.
            SetEntryLocked(false);
            Entry.Text = string.Empty;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModel_PropertyChanged;
                ShowSelectedSuggestion();
            }

            // The popup state is recalculated, and it closes when there is no view model.
            RefreshSuggestionsPopup();
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SuggestionsViewModel.SelectedSuggestion):
                    // InvokeAsync runs the update on the control's dispatcher later, so the
                    // controls are not touched from the thread that raised PropertyChanged.
                    Dispatcher.InvokeAsync(ShowSelectedSuggestion);
                    break;
                case nameof(SuggestionsViewModel.HideSuggestions):
                case nameof(SuggestionsViewModel.FilteredSuggestions):
                    Dispatcher.InvokeAsync(RefreshSuggestionsPopup);
                    break;
            }
        }

        private void ShowSelectedSuggestion()
        {
            var suggestion = _viewModel?.SelectedSuggestion;
            // A missing or blank selection leaves the entry as it is; it does not unlock it.
            if (suggestion == null || string.IsNullOrWhiteSpace(suggestion.Text))
                return;

            // The entry is locked before its text is set, so Entry_TextChanged sees IsReadOnly and
            // doesn't copy the shown text into SearchQuery.
            SetEntryLocked(true);
            Entry.Text = suggestion.Text;
        }

        private void RefreshSuggestionsPopup()
        {
            // All four conditions must hold. FilteredSuggestions must be non-null while a view
            // model is attached, because Any is called on it.
            SuggestionsPopup.IsOpen = Entry.IsKeyboardFocused &&
                _viewModel != null && !_viewModel.HideSuggestions && _viewModel.FilteredSuggestions.Any();
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Skipping read-only text means text set while the entry is locked never reaches
            // SearchQuery.
            if (_viewModel != null && !Entry.IsReadOnly)
                _viewModel.SearchQuery = Entry.Text;
        }

        private void Entry_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key != System.Windows.Input.Key.Enter)
                return;

            // Enter ends editing by clearing focus. The resulting LostKeyboardFocus saves the
            // typed text.
            e.Handled = true;
            System.Windows.Input.Keyboard.ClearFocus();
        }

        private void Entry_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
            => RefreshSuggestionsPopup();

        private void Entry_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // The popup closes on every focus loss, even when nothing is saved.
            SuggestionsPopup.IsOpen = false;

            // Picking a suggestion already handled this (see _isSelectedFromList).
            if (!string.IsNullOrEmpty(Entry.Text) && !_isSelectedFromList && !Entry.IsReadOnly)
            {
                var text = Entry.Text;
                // Typed text gets a fresh Guid, while a clicked suggestion keeps its own Id.
                Execute(new NewItemFromSuggestionViewModel { Id = Guid.NewGuid(), Text = text, LastUsedDate = DateTimeOffset.Now });
                SetControls(text);
            }

            // Reset on every focus loss, so the flag suppresses the save only once, right after a
            // pick.
            _isSelectedFromList = false;
        }

        private void Suggestion_Click(object sender, RoutedEventArgs e)
        {
            var suggestion = (sender as FrameworkElement)?.DataContext as ISuggestion;
            if (suggestion == null) return;

            // Set before SetControls: locking clears focus, which raises LostKeyboardFocus while
            // the entry is not yet read-only.
            _isSelectedFromList = true;

            Execute(new NewItemFromSuggestionViewModel { Id = suggestion.Id, Text = suggestion.Text, LastUsedDate = DateTimeOffset.Now });
            SetControls(suggestion.Text);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // An empty text sets SearchQuery to empty and unlocks the entry; Execute(null) then
            // sends a null choice.
            SetControls(string.Empty);
            Execute(null);
            Entry.Text = string.Empty;
            // Focus works only because SetControls has already made the entry focusable again.
            Entry.Focus();
        }

        private void SetControls(string text)
        {
            if (_viewModel != null)
                _viewModel.SearchQuery = text;

            SuggestionsPopup.IsOpen = false;
            Entry.Text = text;
            // The entry is locked exactly when the text is non-empty.
            SetEntryLocked(!string.IsNullOrEmpty(text));
        }

        /// <summary>
        /// Locking makes the field read-only and unfocusable, so any keyboard focus still on it
        /// is cleared first.
        /// </summary>
        private void SetEntryLocked(bool locked)
        {
            if (locked && Entry.IsKeyboardFocusWithin)
                System.Windows.Input.Keyboard.ClearFocus();

            Entry.IsReadOnly = locked;
            Entry.Focusable = !locked;
            DeleteButton.Visibility = locked ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Execute(NewItemFromSuggestionViewModel value)
        {
            // Does nothing when there is no view model or command, or when CanExecute returns
            // false for the value.
            var command = _viewModel?.AddSelectedValueCommand;
            if (command?.CanExecute(value) == true) command.Execute(value);
        }
    }
}
