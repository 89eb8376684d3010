/*
 * A WPF time picker that shows a nullable DateTime in the locale's short time format and offers
 * hour, minute and, for 12-hour patterns, AM/PM wheels in a popup. The locale comes from the
 * MvvmCross resx text provider when one can be resolved, otherwise from the current culture, and
 * it is cached on first use. The wheels are built once in the constructor from the short time
 * pattern. Changes to Value, Placeholder or TextForeground re-render the field and resynchronise
 * the wheels, and SetBounds re-enables wheel items against Minimum and Maximum. Wheel picks
 * compose a time on the current date, clamp it to the bounds, and write Value through
 * SetCurrentValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Plugin.ResxLocalization;

namespace LannoDor.Controls.Inputs
{
    /// <summary>
    /// Time picker with hour, minute and, for 12-hour clocks, period wheels laid out after the locale's short
    /// time pattern.
    /// </summary>
    public partial class TimeInput : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(DateTime?),
            typeof(TimeInput), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Placeholder and TextForeground reuse OnValueChanged, so changing either one redraws the
        /// field text.
        /// </summary>
        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.Register(nameof(Placeholder), typeof(string),
            typeof(TimeInput), new PropertyMetadata(null, OnValueChanged));

        public static readonly DependencyProperty ClearCommandProperty = DependencyProperty.Register(nameof(ClearCommand),
            typeof(ICommand), typeof(TimeInput), new PropertyMetadata(null));

        public static readonly DependencyProperty TextForegroundProperty = DependencyProperty.Register(nameof(TextForeground),
            typeof(Brush), typeof(TimeInput), new PropertyMetadata(null, OnValueChanged));

        private const double RowHeight = 32;
        private const double WheelsHeight = 216;

        /// <summary>
        /// The order of this list is the on-screen order of the wheels.
        /// </summary>
        private readonly List<Wheel> _wheels = new();
        private Wheel _hourWheel;
        private Wheel _minuteWheel;
        private Wheel _periodWheel;
        private DateTimeFormatInfo _format;
        private bool _is12Hour;

        public TimeInput()
        {
            InitializeComponent();
            PickerPopup.CustomPopupPlacementCallback = (_, targetSize, _) =>
                [new CustomPopupPlacement(new Point(0, targetSize.Height), PopupPrimaryAxis.Horizontal)];

            // Setting this already runs OnValueChanged. RefreshWheels returns early at that point
            // because the wheels are built only on the next line.
            TextForeground = Brushes.Black;
            BuildWheels();
            RefreshField();
        }

        public event EventHandler PickerOpening;

        public DateTime? Value
        {
            get => (DateTime?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public ICommand ClearCommand
        {
            get => (ICommand)GetValue(ClearCommandProperty);
            set => SetValue(ClearCommandProperty, value);
        }

        public Brush TextForeground
        {
            get => (Brush)GetValue(TextForegroundProperty);
            set => SetValue(TextForegroundProperty, value);
        }

        public DateTime? Minimum { get; private set; }
        public DateTime? Maximum { get; private set; }

        public void SetBounds(DateTime? minimum, DateTime? maximum)
        {
            // Bounds are plain properties, not dependency properties, so they only take effect
            // through this method's RefreshWheels call.
            Minimum = minimum;
            Maximum = maximum;
            RefreshWheels();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var input = (TimeInput)d;
            input.RefreshField();
            input.RefreshWheels();
        }

        /// <summary>
        /// Resolved and cached on first access. If the resolved provider is not an
        /// MvxResxTextProvider, or it has no current language, the current culture's format is
        /// used.
        /// </summary>
        private DateTimeFormatInfo Format => _format ??=
            (Mvx.IoCProvider?.CanResolve<IMvxTextProvider>() ?? false
                ? Mvx.IoCProvider.Resolve<IMvxTextProvider>() as MvxResxTextProvider
                : null)?.CurrentLanguage?.DateTimeFormat ?? CultureInfo.CurrentCulture.DateTimeFormat;

        private void RefreshField()
        {
            var hasValue = Value is not null;
            // The "t" format is the short time pattern of the chosen format info.
            FieldText.Text = hasValue ? Value.Value.ToString("t", Format) : Placeholder;
            FieldText.Foreground = hasValue ? TextForeground : (Brush)FindResource("Grey_500Brush");
            ClearButton.Visibility = hasValue ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Field_Checked(object sender, RoutedEventArgs e)
        {
            // Handlers run before the wheels are synchronised, so any bounds or value they set are
            // reflected when the picker shows.
            PickerOpening?.Invoke(this, EventArgs.Empty);
            RefreshWheels();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // With a command bound, clearing is left entirely to it, and nothing changes if
            // CanExecute is false. Without a command, Value is set to null through
            // SetCurrentValue, which keeps any binding in place.
            PickerPopup.IsOpen = false;

            if (ClearCommand is not null)
            {
                if (ClearCommand.CanExecute(null))
                {
                    ClearCommand.Execute(null);
                }
            }
            else
            {
                SetCurrentValue(ValueProperty, (DateTime?)null);
            }
        }

        private void BuildWheels()
        {
            var pattern = Format.ShortTimePattern;
            // Any 'h' marks a 12-hour clock. A doubled letter gives two-digit hours: for example,
            // "h:mm tt" yields "1" to "12", while "HH:mm" yields "00" to "23".
            _is12Hour = pattern.Contains('h');
            var hourFormat = pattern.Contains(_is12Hour ? "hh" : "HH") ? "00" : "0";
            var itemStyle = (Style)FindResource("InputTimeWheelItemStyle");

            var hours = _is12Hour ? Enumerable.Range(1, 12).Select(h => h.ToString(hourFormat, Format)).ToArray()
                : Enumerable.Range(0, 24).Select(h => h.ToString(hourFormat, Format)).ToArray();

            _hourWheel = new Wheel(hours, 44, itemStyle, OnWheelChanged);
            _minuteWheel = new Wheel(Enumerable.Range(0, 60).Select(m => m.ToString("00", Format)).ToArray(), 44, itemStyle, OnWheelChanged);
            _wheels.Add(_hourWheel);
            _wheels.Add(_minuteWheel);

            if (_is12Hour)
            {
                _periodWheel = new Wheel([Format.AMDesignator, Format.PMDesignator], 64, itemStyle, OnWheelChanged);

                // A pattern that starts with the designator, such as "tt h:mm", puts the AM/PM
                // wheel before the hour wheel; otherwise it goes last.
                if (pattern.TrimStart().StartsWith("t", StringComparison.Ordinal))
                {
                    _wheels.Insert(0, _periodWheel);
                }
                else
                {
                    _wheels.Add(_periodWheel);
                }
            }

            foreach (var wheel in _wheels)
            {
                Wheels.Children.Add(wheel.View);
            }
        }

        /// <summary>
        /// Uses the date part of Value, else of Minimum, else today. Compose adds hours and minutes
        /// to that midnight.
        /// </summary>
        private DateTime BaseDate => (Value ?? Minimum ?? DateTime.Today).Date;

        private DateTime Compose(int hour24, int minute) => BaseDate.AddHours(hour24).AddMinutes(minute);

        /// <summary>
        /// Takes an hour number from 1 to 12, not a wheel index, in 12-hour mode. For example, 12
        /// with period 0 gives 0, 12 with period 1 gives 12, and 3 with period 1 gives 15.
        /// </summary>
        private int ToHour24(int hourIndex, int periodIndex) =>
            _is12Hour ? hourIndex % 12 + 12 * periodIndex : hourIndex;

        /// <summary>
        /// True when the span from start to end overlaps the bounds. A missing bound never excludes
        /// anything.
        /// </summary>
        private bool IsWithinBounds(DateTime start, DateTime end) =>
            (Maximum is null || start <= Maximum.Value) && (Minimum is null || end >= Minimum.Value);

        private void RefreshWheels()
        {
            if (_hourWheel is null)
            {
                return;
            }

            // With no value, the wheels show the current time moved into the bounds, but Value
            // itself is not set.
            var time = Value ?? Clamp(Compose(DateTime.Now.Hour, DateTime.Now.Minute));
            var period = time.Hour >= 12 ? 1 : 0;
            // In 12-hour mode wheel index 0 shows "1". For example, hour 0 maps to (0 + 11) % 12 =
            // 11, which shows "12", and hour 13 maps to 0, which shows "1".
            var hourIndex = _is12Hour ? (time.Hour % 12 + 11) % 12 : time.Hour;

            // A period stays enabled while any of its twelve hours overlaps the bounds. An hour is
            // enabled while any minute of it, under the current period, does. A minute must itself
            // lie within the bounds.
            _periodWheel?.SetEnabled(i => Enumerable.Range(0, 12).Any(h => IsWithinBounds(Compose(12 * i + h, 0), Compose(12 * i + h, 59))));
            _hourWheel.SetEnabled(i => IsWithinBounds(Compose(ToHour24(i + (_is12Hour ? 1 : 0), period), 0), Compose(ToHour24(i + (_is12Hour ? 1 : 0), period), 59)));
            _minuteWheel.SetEnabled(i => IsWithinBounds(Compose(time.Hour, i), Compose(time.Hour, i)));

            // Select does not raise the change callback, so syncing the wheels here cannot loop
            // back into OnWheelChanged.
            _periodWheel?.Select(period);
            _hourWheel.Select(hourIndex);
            _minuteWheel.Select(time.Minute);
        }

        private void OnWheelChanged()
        {
            // Without a period wheel the period is 0, and the hour wheel index is used directly as
            // the 24-hour hour.
            var period = _periodWheel?.SelectedIndex ?? 0;
            var hour = _is12Hour ? ToHour24(_hourWheel.SelectedIndex + 1, period) : _hourWheel.SelectedIndex;
            // Out-of-bounds picks snap to the nearest bound. For example, with a minimum of 9:30,
            // picking 9:10 yields 9:30.
            var value = Clamp(Compose(hour, _minuteWheel.SelectedIndex));

            if (value != Value)
            {
                SetCurrentValue(ValueProperty, value);
            }
            else
            {
                // When clamping produces the unchanged value, no property change fires, so the
                // wheels are pulled back to it here.
                RefreshWheels();
            }
        }

        private DateTime Clamp(DateTime value)
        {
            // Minimum is tested first, so if Minimum is later than Maximum, every value below
            // Minimum returns Minimum.
            if (Minimum is not null && value < Minimum.Value)
            {
                return Minimum.Value;
            }

            if (Maximum is not null && value > Maximum.Value)
            {
                return Maximum.Value;
            }

            return value;
        }

        /// <summary>
        /// Vertical wheel of text items; picking an item with the mouse or stepping with the mouse wheel calls
        /// <c>changed</c>, while <see cref="Select"/> is silent.
        /// </summary>
        private sealed class Wheel
        {
            private readonly ScrollViewer _scroll;
            private readonly Action _changed;
            private readonly StackPanel _items = new();

            public Wheel(IReadOnlyList<string> values, double width, Style itemStyle, Action changed)
            {
                _changed = changed;
                // Pads the list by (216 - 32) / 2 = 92 above and below, so scrolling to index * 32
                // places the selected row in the middle band of the 216-high wheel.
                var padding = (WheelsHeight - RowHeight) / 2;
                _items.Margin = new Thickness(0, padding, 0, padding);

                for (var index = 0; index < values.Count; index++)
                {
                    // Copies the loop variable, because the for loop's variable is shared across
                    // iterations and every click handler would otherwise see the final count.
                    var itemIndex = index;
                    var item = new TextBlock { Text = values[index], Style = itemStyle };
                    item.MouseLeftButtonUp += (_, e) =>
                    {
                        e.Handled = true;
                        Pick(itemIndex);
                    };
                    _items.Children.Add(item);
                }

                _scroll = new ScrollViewer
                {
                    Width = width,
                    Height = WheelsHeight,
                    Focusable = false,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
                    Content = _items
                };
                // The mouse wheel is intercepted so the viewer never scrolls freely. Scrolling
                // down (negative delta) steps to the next item, and scrolling up steps to the
                // previous one.
                _scroll.PreviewMouseWheel += (_, e) =>
                {
                    e.Handled = true;
                    Step(e.Delta < 0 ? 1 : -1);
                };
            }

            public FrameworkElement View => _scroll;
            public int SelectedIndex { get; private set; }

            public void SetEnabled(Func<int, bool> isEnabled)
            {
                for (var i = 0; i < _items.Children.Count; i++)
                {
                    _items.Children[i].IsEnabled = isEnabled(i);
                }
            }

            public void Select(int index)
            {
                // Indexes outside the list are clamped to the first or last item before scrolling.
                SelectedIndex = Math.Clamp(index, 0, _items.Children.Count - 1);
                _scroll.ScrollToVerticalOffset(SelectedIndex * RowHeight);
            }

            private void Step(int direction)
            {
                var next = SelectedIndex + direction;

                // Skips over disabled items. If nothing enabled remains in that direction, the
                // step does nothing and no change is reported.
                while (next >= 0 && next < _items.Children.Count && !_items.Children[next].IsEnabled)
                {
                    next += direction;
                }

                if (next >= 0 && next < _items.Children.Count)
                {
                    Pick(next);
                }
            }

            private void Pick(int index)
            {
                // Unlike Select, picking notifies the owner, which recomputes Value from all the
                // wheels.
                Select(index);
                _changed();
            }
        }
    }
}
