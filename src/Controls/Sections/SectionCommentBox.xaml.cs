/*
 * Comment box that switches between a read view and an edit view of the two-way Text. Saved
 * non-empty text appears in Reader along with a delete button. Clicking the text (outside any
 * inner button) or deleting it opens Editor, and losing focus writes Editor's text back to Text,
 * returning to the read view unless the text is empty. The _isEditing flag and Text together
 * decide the mode, and UpdateState applies that mode to every part after each change. Updates to
 * Text from outside reach Editor only while it lacks keyboard focus, so typing is not overwritten.
 */
namespace LannoDor.Controls.Sections
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using MvvmCross;
    using MvvmCross.Localization;
    using LannoDor.Core.PlatformIntegrations;

    public partial class SectionCommentBox : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(SectionCommentBox), new FrameworkPropertyMetadata(default(string), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(
            nameof(PlaceholderText), typeof(string), typeof(SectionCommentBox), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(SectionCommentBox), new PropertyMetadata(false, OnIsReadOnlyChanged));

        /// <summary>
        /// Opacity used when the box is read-only and Text is null, empty or whitespace.
        /// </summary>
        private const double ReadOnlyEmptyOpacity = 0.65;
        /// <summary>
        /// Starts in edit mode, so an empty box shows the editor. The flag becomes false only when
        /// there is non-empty text to read.
        /// </summary>
        private bool _isEditing = true;

        public SectionCommentBox()
        {
            InitializeComponent();
            UpdateState();
        }

        public string? Text
        {
            get => (string?)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string? PlaceholderText
        {
            get => (string?)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var commentBox = (SectionCommentBox)d;
            var text = e.NewValue as string;
            // Text arriving while the user is not inside the editor switches the box to read mode.
            // While the user is inside it, the mode is left alone.
            if (!string.IsNullOrEmpty(text) && !commentBox.Editor.IsKeyboardFocusWithin)
            {
                commentBox._isEditing = false;
            }

            // Syncing is skipped during focus so that a bound update cannot replace what is being
            // typed.
            if (commentBox.Editor.Text != text && !commentBox.Editor.IsKeyboardFocusWithin)
            {
                commentBox.Editor.Text = text ?? string.Empty;
            }

            commentBox.UpdateState();
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SectionCommentBox)d).UpdateState();
        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            Placeholder.Visibility = string.IsNullOrEmpty(Editor.Text) ? Visibility.Visible : Visibility.Collapsed;

            // Clearing the editor empties Text at once; other edits reach Text only when focus is
            // lost.
            if (Editor.Text.Length == 0 && !string.IsNullOrEmpty(Text))
            {
                Text = string.Empty;
            }
        }

        private void Editor_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Leaving an untouched box whose Text is null keeps it null instead of turning it into
            // an empty string.
            if (Text is null && Editor.Text.Length == 0)
            {
                return;
            }

            Text = Editor.Text;
            // Non-empty text returns the box to read mode; empty text keeps it in edit mode.
            _isEditing = string.IsNullOrEmpty(Text);
            UpdateState();
        }

        private void Reader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click that lands on a Button inside the read view is left to that button and does
            // not open the editor.
            if (e.OriginalSource is DependencyObject source && FindButton(source) is not null)
            {
                return;
            }

            EnterEditMode(Text);
        }

        private async void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            var languageBinder = Mvx.IoCProvider!.Resolve<IMvxLanguageBinder>();
            var asyncAlert = Mvx.IoCProvider!.Resolve<IAsyncAlert>();

            if (!await asyncAlert.ShowSystem(
                languageBinder.GetText("daily_report_comment_delete_title"),
                languageBinder.GetText("daily_report_comment_delete_message"),
                languageBinder.GetText("delete"),
                languageBinder.GetText("cancel")))
            {
                return;
            }

            // Text is emptied before the editor opens, so the bound value is cleared even though
            // the box stays in edit mode.
            Text = string.Empty;
            EnterEditMode(string.Empty);
        }

        private void EnterEditMode(string? text)
        {
            // A read-only box never enters edit mode.
            if (IsReadOnly)
            {
                return;
            }

            _isEditing = true;
            Editor.Text = text ?? string.Empty;
            UpdateState();
            Editor.Focus();
            // The caret moves to the end so that typing continues after the existing comment.
            Editor.CaretIndex = Editor.Text.Length;
        }

        private void UpdateState()
        {
            // hasText means read mode: not editing, and there is text to show. Every other case
            // shows the editor inside a frame with a 1-pixel border.
            var hasText = !_isEditing && !string.IsNullOrEmpty(Text);
            Reader.Text = Text;
            Reader.Visibility = hasText ? Visibility.Visible : Visibility.Collapsed;
            EditPanel.Visibility = hasText ? Visibility.Collapsed : Visibility.Visible;
            DeleteButton.Visibility = hasText && !IsReadOnly ? Visibility.Visible : Visibility.Collapsed;
            Frame.BorderThickness = new Thickness(hasText ? 0 : 1);
            Editor.IsReadOnly = IsReadOnly;
            Editor.IsHitTestVisible = !IsReadOnly;
            Placeholder.Visibility = string.IsNullOrEmpty(Editor.Text) ? Visibility.Visible : Visibility.Collapsed;
            // With IsReadOnly true and Text "  ", opacity is 0.65. Any non-whitespace text, or an
            // editable box, gives 1.
            Opacity = IsReadOnly && string.IsNullOrWhiteSpace(Text) ? ReadOnlyEmptyOpacity : 1;
        }

        private static Button? FindButton(DependencyObject element)
        {
            // Walks up the visual tree from the click source and stops at a ReadMoreText or at the
            // root. Only a button between the click and the ReadMoreText is returned.
            while (element is not null && element is not ReadMoreText)
            {
                if (element is Button button)
                {
                    return button;
                }

                element = VisualTreeHelper.GetParent(element);
            }

            return null;
        }
    }
}
