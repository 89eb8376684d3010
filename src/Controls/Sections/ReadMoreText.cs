/*
 * Keeps its wrapped text within MaxHeight and shows a toggle button when the text needs more room.
 * A click swaps MaxHeight for infinity and back, remembering the collapsed height in
 * _collapsedMaxHeight. Every change to Text, Trigger, UpTrigger or the control's size runs Update.
 * Update refreshes the text and the button content and measures the text to decide whether the
 * button shows.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.Controls.Sections
{
    /// <summary>
    /// Text kept within the control's MaxHeight, with a button (Trigger) that shows all of it and
    /// one (UpTrigger) that shortens it again; the buttons show only when the text doesn't fit.
    /// </summary>
    public class ReadMoreText : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(ReadMoreText), new PropertyMetadata(null, OnChanged));

        public static readonly DependencyProperty TriggerProperty = DependencyProperty.Register(
            nameof(Trigger), typeof(object), typeof(ReadMoreText), new PropertyMetadata(null, OnChanged));

        public static readonly DependencyProperty UpTriggerProperty = DependencyProperty.Register(
            nameof(UpTrigger), typeof(object), typeof(ReadMoreText), new PropertyMetadata(null, OnChanged));

        private readonly TextBlock _text = new() { TextWrapping = TextWrapping.Wrap };
        private readonly Button _button = new() { HorizontalAlignment = HorizontalAlignment.Left };
        /// <summary>
        /// Null while collapsed; while expanded it holds the MaxHeight to restore, so it doubles as
        /// the expanded flag.
        /// </summary>
        private double? _collapsedMaxHeight;

        public ReadMoreText()
        {
            var panel = new DockPanel();
            // The button is docked to the bottom and added first, so the text, as the last child,
            // fills the space above it.
            DockPanel.SetDock(_button, Dock.Bottom);
            panel.Children.Add(_button);
            panel.Children.Add(_text);
            Content = panel;
            _button.Click += (_, _) =>
            {
                if (_collapsedMaxHeight is { } maxHeight)
                {
                    MaxHeight = maxHeight;
                    _collapsedMaxHeight = null;
                }
                else
                {
                    _collapsedMaxHeight = MaxHeight;
                    // Infinity lifts the height limit, and the saved value restores it on the next
                    // click.
                    MaxHeight = double.PositiveInfinity;
                }

                Update();
            };
            // The width decides how the text wraps and so whether it fits, so a resize runs the
            // check again.
            SizeChanged += (_, _) => Update();
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public object Trigger
        {
            get => GetValue(TriggerProperty);
            set => SetValue(TriggerProperty, value);
        }

        public object UpTrigger
        {
            get => GetValue(UpTriggerProperty);
            set => SetValue(UpTriggerProperty, value);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ReadMoreText)d).Update();

        private void Update()
        {
            _text.Text = Text;
            var expanded = _collapsedMaxHeight != null;
            _button.Content = expanded ? UpTrigger : Trigger;
            // The whole text is measured at the current width to know whether it fits.
            _text.Measure(new Size(Math.Max(0, ActualWidth - Padding.Left - Padding.Right), double.PositiveInfinity));
            // With MaxHeight 100 and top and bottom padding of 10 each, text measuring 80 or less
            // fits. While expanded, MaxHeight is infinite so the text always fits, but the button
            // still shows so the text can be shortened again.
            var fits = _text.DesiredSize.Height <= MaxHeight - Padding.Top - Padding.Bottom;
            _button.Visibility = expanded || !fits ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
