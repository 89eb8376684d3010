/*
 * A WPF chip input that shows the tags of an AutoCompleteViewModel as chips followed by a text
 * entry, with a suggestions popup under the entry. When the DataContext changes, the control
 * resubscribes to the view model and rebuilds the chip list with the entry as its last item. Typed
 * text is pushed into SearchQuery. Changes to HideSuggestions or FilteredSuggestions schedule a
 * popup refresh. Pressing Enter, leaving the entry with text in it, or clicking a suggestion all
 * go through AddTag, which clears the entry and hands a new ResourceViewModel to AddTagCommand.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LannoDor.Behaviors;
using LannoDor.Core.Interfaces;
using LannoDor.Core.ViewModels;
using ITag = LannoDor.Core.Interfaces.ITag;

namespace LannoDor.Controls.Inputs
{
    /// <summary>
    /// Chip input with autocomplete suggestions for the <see cref="AutoCompleteViewModel"/> bound to its
    /// <c>DataContext</c>.
    /// </summary>
    public partial class TagInput : UserControl
    {
        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.Register(
            nameof(Placeholder),
            typeof(string),
            typeof(TagInput),
            new PropertyMetadata(null, OnPlaceholderChanged));

        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(
            nameof(MaxLength),
            typeof(int),
            typeof(TagInput),
            new PropertyMetadata(2000, OnMaxLengthChanged));

        public static readonly DependencyProperty MaxSuggestionRowsVisibleProperty =
            DependencyProperty.Register(
                nameof(MaxSuggestionRowsVisible),
                typeof(int),
                typeof(TagInput),
                new PropertyMetadata(5, OnMaxSuggestionRowsVisibleChanged));

        /// <summary>
        /// Each suggestion row is taken as 34 units high, so with the default of five visible rows
        /// the list scrolls beyond 170.
        /// </summary>
        private const double SuggestionRowHeight = 34;
        private const double SuggestionsExtraWidth = 20;
        private const double EntryMinWidth = 44;
        private const double EntryTextInset = 4;

        /// <summary>
        /// The text entry is built in code rather than markup and is placed after the chips in the
        /// same items panel.
        /// </summary>
        private readonly TextBox _entry;
        /// <summary>
        /// Kept so that its PropertyChanged handler can be removed again when the DataContext is
        /// replaced.
        /// </summary>
        private AutoCompleteViewModel _viewModel;

        public TagInput()
        {
            InitializeComponent();

            _entry = new TextBox
            {
                Style = (Style)FindResource("InputFieldTextBoxStyle"),
                MinWidth = EntryMinWidth,
                MinHeight = 37,
                Margin = new Thickness(0, 0, 5, 10),
                MaxLength = MaxLength
            };
            _entry.TextChanged += Entry_TextChanged;
            _entry.KeyDown += Entry_KeyDown;
            _entry.GotKeyboardFocus += Entry_FocusChanged;
            _entry.LostKeyboardFocus += Entry_LostKeyboardFocus;
            // Keeps the popup 20 units wider than the entry whenever the entry resizes.
            _entry.SizeChanged += (_, _) => SuggestionsPopup.Width = _entry.ActualWidth + SuggestionsExtraWidth;

            SuggestionsPopup.PlacementTarget = _entry;
            // Opens the popup at the entry's left edge, directly below it, at an offset equal to
            // the entry's height.
            SuggestionsPopup.CustomPopupPlacementCallback = (_, targetSize, _) =>
                [new CustomPopupPlacement(new Point(0, targetSize.Height), PopupPrimaryAxis.Horizontal)];

            // Sets the initial limit from the property's current value; later changes go through
            // OnMaxSuggestionRowsVisibleChanged.
            SuggestionsScroll.MaxHeight = SuggestionRowHeight * MaxSuggestionRowsVisible;

            DataContextChanged += OnDataContextChanged;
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

        private static void OnPlaceholderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (TagInput)d;
            var text = e.NewValue as string;
            InputBoxEx.SetHintText(control._entry, text);
            // Widens the entry so the whole placeholder fits, but never below 44. For example, a
            // hint measuring 80 with left and right padding of 6 gives 80 + 6 + 6 + 4 = 96.
            control._entry.MinWidth = Math.Max(EntryMinWidth,
                MeasureText(control._entry, text) + control._entry.Padding.Left + control._entry.Padding.Right + EntryTextInset);
        }

        private static double MeasureText(TextBox textBox, string text)
        {
            // A null or empty placeholder measures as zero, so the minimum width drops back to 44.
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }

            var typeface = new Typeface(textBox.FontFamily, textBox.FontStyle, textBox.FontWeight, textBox.FontStretch);
            return new FormattedText(text, CultureInfo.CurrentUICulture, textBox.FlowDirection, typeface, textBox.FontSize, Brushes.Black,
                    VisualTreeHelper.GetDpi(textBox).PixelsPerDip)
                .WidthIncludingTrailingWhitespace;
        }

        private static void OnMaxLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            ((TagInput)d)._entry.MaxLength = (int)e.NewValue;

        private static void OnMaxSuggestionRowsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            ((TagInput)d).SuggestionsScroll.MaxHeight = SuggestionRowHeight * (int)e.NewValue;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooks the old view model so that it no longer opens or closes this popup.
            if (_viewModel is not null)
            {
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            _viewModel = e.NewValue as AutoCompleteViewModel;

            if (_viewModel is not null)
            {
                _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }

            // Chips come first and the entry comes last, so the entry always follows the tags.
            // Without a view model, an empty array leaves only the entry in the panel.
            TagsPanel.ItemsSource = new CompositeCollection
            {
                new CollectionContainer { Collection = (IEnumerable)_viewModel?.Tags ?? Array.Empty<ITag>() },
                _entry
            };
            RefreshSuggestionsPopup();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AutoCompleteViewModel.HideSuggestions) ||
                e.PropertyName == nameof(AutoCompleteViewModel.FilteredSuggestions))
            {
                // Queues the refresh on the dispatcher instead of running it inside the view
                // model's change notification.
                Dispatcher.InvokeAsync(RefreshSuggestionsPopup);
            }
        }

        private void RefreshSuggestionsPopup()
        {
            // The popup is open only when the entry has keyboard focus, a view model is present,
            // suggestions are not hidden, and at least one filtered suggestion exists.
            SuggestionsPopup.IsOpen = _entry.IsKeyboardFocused && _viewModel is { HideSuggestions: false } &&
                                      _viewModel.FilteredSuggestions.Any();
        }

        private void Root_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click anywhere on the root moves focus into the entry, which in turn refreshes the
            // popup through the focus handler.
            if (!_entry.IsKeyboardFocused)
            {
                _entry.Focus();
            }
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_viewModel is not null)
            {
                _viewModel.SearchQuery = _entry.Text;
            }
        }

        private void Entry_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            // Enter is consumed here, so it never reaches the TextBox or its ancestors.
            e.Handled = true;

            if (string.IsNullOrEmpty(_entry.Text))
            {
                // Enter on an empty entry only drops keyboard focus. The lost-focus handler then
                // finds no text to add and closes the popup.
                Keyboard.ClearFocus();
            }
            else
            {
                AddTag(Guid.NewGuid(), _entry.Text);
            }
        }

        private void Entry_FocusChanged(object sender, KeyboardFocusChangedEventArgs e) => RefreshSuggestionsPopup();

        private void Entry_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Text left in the entry is committed as a tag when focus leaves, with a freshly
            // generated id.
            if (!string.IsNullOrEmpty(_entry.Text))
            {
                AddTag(Guid.NewGuid(), _entry.Text);
            }

            SuggestionsPopup.IsOpen = false;
        }

        private void Suggestion_Click(object sender, RoutedEventArgs e)
        {
            // A suggestion keeps its own Id, while typed text always gets a new Guid.
            if ((sender as FrameworkElement)?.DataContext is ISuggestion suggestion)
            {
                AddTag(suggestion.Id, suggestion.Text);
            }
        }

        private void DeleteTag_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if ((sender as FrameworkElement)?.DataContext is ITag tag)
            {
                // The tag is removed directly from the view model's collection, without going
                // through a command.
                _viewModel?.Tags.Remove(tag);
            }
        }

        private void AddTag(Guid id, string text)
        {
            // The entry is cleared before the command runs, which fires TextChanged and resets
            // SearchQuery to empty. The text is cleared even when there is no view model or the
            // command refuses the tag.
            _entry.Text = string.Empty;

            var command = _viewModel?.AddTagCommand;
            var tag = new ResourceViewModel { Id = id, Text = text };

            // CanExecute receives the same tag instance, so the command can reject duplicates or
            // invalid text before Execute.
            if (command?.CanExecute(tag) == true)
            {
                command.Execute(tag);
            }
        }
    }
}
