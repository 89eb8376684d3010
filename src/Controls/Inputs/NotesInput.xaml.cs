/*
 * Multi-line notes entry with a two-way Text and limits on length and line count; MaxLength and
 * MaxNumberOfLines are forwarded to the inner Entry box whenever they change. A delete button
 * shows only while Entry holds text. Clearing asks for confirmation before Text is emptied.
 */
namespace LannoDor.Controls.Inputs
{
    using MvvmCross;
    using MvvmCross.Localization;
    using LannoDor.Core.PlatformIntegrations;
    using System.Windows;
    using System.Windows.Controls;

    public partial class NotesInput : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(NotesInput), new FrameworkPropertyMetadata(default, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.Register(
            nameof(Placeholder), typeof(string), typeof(NotesInput));

        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(
            nameof(MaxLength), typeof(int), typeof(NotesInput), new PropertyMetadata(2000, OnMaxLengthChanged));

        public static readonly DependencyProperty MaxNumberOfLinesProperty = DependencyProperty.Register(
            nameof(MaxNumberOfLines), typeof(int), typeof(NotesInput), new PropertyMetadata(5, OnMaxNumberOfLinesChanged));

        /// <summary>
        /// Height in device-independent pixels allowed for one line. The default of 5 lines caps
        /// Entry at 105.
        /// </summary>
        private const double LineHeight = 21;

        public NotesInput()
        {
            InitializeComponent();
            // Change callbacks do not run for default values, so the initial limits are pushed to
            // Entry here.
            Entry.MaxLength = MaxLength;
            Entry.MaxHeight = LineHeight * MaxNumberOfLines;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string? Placeholder
        {
            get => (string?)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public int MaxNumberOfLines
        {
            get => (int)GetValue(MaxNumberOfLinesProperty);
            set => SetValue(MaxNumberOfLinesProperty, value);
        }

        private static void OnMaxLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NotesInput)d).Entry.MaxLength = (int)e.NewValue;
        }

        private static void OnMaxNumberOfLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NotesInput)d).Entry.MaxHeight = LineHeight * (int)e.NewValue;
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Visibility follows Entry's own text rather than the Text property, so the button
            // tracks what is on screen.
            DeleteButton.Visibility = string.IsNullOrEmpty(Entry.Text) ? Visibility.Collapsed : Visibility.Visible;
        }

        private async void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Both services are resolved from the MvvmCross container when the button is clicked,
            // so the container must be set up before the first click.
            var languageBinder = Mvx.IoCProvider!.Resolve<IMvxLanguageBinder>();
            var asyncAlert = Mvx.IoCProvider!.Resolve<IAsyncAlert>();

            // A false result from the confirmation dialog returns early and leaves the text
            // untouched.
            if (!await asyncAlert.ShowSystem(
                languageBinder.GetText("daily_report_comment_delete_title"),
                languageBinder.GetText("daily_report_comment_delete_message"),
                languageBinder.GetText("delete"),
                languageBinder.GetText("cancel")))
            {
                return;
            }

            // SetCurrentValue empties Text without removing a binding on it; focus then returns to
            // Entry for new input.
            SetCurrentValue(TextProperty, string.Empty);
            Entry.Focus();
        }
    }
}
