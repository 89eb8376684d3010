/*
 * Numeric up/down input: a text box plus increase and decrease buttons that edit a double Value
 * held between MinimumValue and MaximumValue. Each change to the typed text is parsed into Value.
 * Changes from outside or from the buttons are written back to the text box by RefreshText, and a
 * flag stops that write from being parsed again. Coercion replaces an out-of-range value with
 * DefaultValue, and a button is enabled only while one more step of 1 stays in range. While
 * focused, the text shows the raw invariant number; otherwise it shows the FormatString form.
 */
namespace LannoDor.Controls.Inputs
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class DoubleUpDown : UserControl
    {
        /// <summary>
        /// Raised after every change of Value, once the text and buttons have been refreshed.
        /// </summary>
        public event EventHandler? ValueChanged;

        /// <summary>
        /// Two-way by default. Every set first passes CoerceValue, which swaps an out-of-range
        /// number for DefaultValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(DoubleUpDown), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        /// <summary>
        /// A change to any of the three bound-related properties re-coerces Value and updates the
        /// buttons through OnBoundsChanged.
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register(
            nameof(MinimumValue), typeof(double), typeof(DoubleUpDown), new PropertyMetadata(double.MinValue, OnBoundsChanged));
        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register(
            nameof(MaximumValue), typeof(double), typeof(DoubleUpDown), new PropertyMetadata(double.MaxValue, OnBoundsChanged));
        public static readonly DependencyProperty DefaultValueProperty = DependencyProperty.Register(
            nameof(DefaultValue), typeof(double), typeof(DoubleUpDown), new PropertyMetadata(0.0, OnBoundsChanged));
        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(
            nameof(FormatString), typeof(string), typeof(DoubleUpDown), new PropertyMetadata("{0}", OnFormatStringChanged));

        /// <summary>
        /// True while RefreshText writes the text box, so ValueText_TextChanged ignores that write
        /// instead of parsing it back into Value.
        /// </summary>
        private bool _isRefreshingText;

        public DoubleUpDown()
        {
            // The named parts exist only after InitializeComponent, and the default Value raises
            // no change callback, so the text and buttons are filled here.
            InitializeComponent();
            RefreshText();
            RefreshButtons();
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double MinimumValue
        {
            get => (double)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        public double MaximumValue
        {
            get => (double)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        public double DefaultValue
        {
            get => (double)GetValue(DefaultValueProperty);
            set => SetValue(DefaultValueProperty, value);
        }

        public string? FormatString
        {
            get => (string?)GetValue(FormatStringProperty);
            set => SetValue(FormatStringProperty, value);
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var control = (DoubleUpDown)d;
            var value = (double)baseValue;
            // Out-of-range input is replaced, not clamped: with bounds 0 to 10 and DefaultValue 5,
            // a value of 12 becomes 5.
            return value < control.MinimumValue || value > control.MaximumValue ? control.DefaultValue : value;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DoubleUpDown)d;
            // Rewriting the text while the user types would overwrite the edit in progress, so the
            // text box is refreshed only when it is unfocused.
            if (!control.ValueText.IsKeyboardFocused)
            {
                control.RefreshText();
            }
            control.RefreshButtons();
            control.ValueChanged?.Invoke(control, EventArgs.Empty);
        }

        private static void OnBoundsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DoubleUpDown)d;
            // Re-runs CoerceValue on the current Value, so narrowing the range replaces a Value
            // that now falls outside it with DefaultValue.
            control.CoerceValue(ValueProperty);
            control.RefreshButtons();
        }

        private static void OnFormatStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DoubleUpDown)d).RefreshText();
        }

        private void Increase_Click(object sender, RoutedEventArgs e)
        {
            // SetCurrentValue leaves any binding on Value in place, and the result still goes
            // through CoerceValue. The text is refreshed here because OnValueChanged skips that
            // step while the text box has focus.
            SetCurrentValue(ValueProperty, Value + 1);
            RefreshText();
        }

        private void Decrease_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentValue(ValueProperty, Value - 1);
            RefreshText();
        }

        private void ValueText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed input that contains a character other than a digit, '.' or ','.
            e.Handled = !e.Text.All(c => char.IsDigit(c) || c == '.' || c == ',');
        }

        private void ValueText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isRefreshingText)
            {
                return;
            }

            // The comma becomes a dot so that both separators parse under the invariant culture:
            // "3,5" turns into "3.5" and sets Value to 3.5.
            var text = ValueText.Text?.Replace('h', ' ').Replace(',', '.').Trim();
            // Empty or unparseable text falls back to DefaultValue. The only style allowed is a
            // decimal point, so text with a sign or a thousands separator does not parse.
            var value = !string.IsNullOrEmpty(text) &&
                        double.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var parsed)
                ? parsed
                : DefaultValue;

            SetCurrentValue(ValueProperty, value);
        }

        private void ValueText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                // Clearing focus on Enter raises LostKeyboardFocus, which replaces the raw number
                // with the formatted text.
                Keyboard.ClearFocus();
            }
        }

        private void ValueText_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // While focused, the box shows the plain invariant number, so editing works on digits
            // alone, without the format's extra text.
            RefreshText();
        }

        private void ValueText_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            RefreshText();
        }

        private void RefreshText()
        {
            _isRefreshingText = true;
            // With FormatString "{0:F1}" and Value 2.5, an unfocused box shows "2.5" or "2,5"
            // depending on the current culture, while a focused box always shows "2.5".
            ValueText.Text = ValueText.IsKeyboardFocused
                ? Value.ToString(CultureInfo.InvariantCulture)
                : string.Format(CultureInfo.CurrentCulture, FormatString ?? "{0}", Value);
            _isRefreshingText = false;
        }

        private void RefreshButtons()
        {
            // A button is enabled only if a full step of 1 stays within bounds: with Value 9.5 and
            // MaximumValue 10, the step gives 10.5, so Increase is disabled.
            IncreaseButton.IsEnabled = Value + 1 <= MaximumValue;
            DecreaseButton.IsEnabled = Value - 1 >= MinimumValue;
        }
    }
}
