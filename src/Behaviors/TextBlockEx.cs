/*
 * Provides an attached MiddleTrimming property that fits a TextBlock inside a ListBoxItem by
 * replacing the middle of its text with an ellipsis. The untrimmed text is kept in the private
 * FullText property and the shown text in DisplayedText. IsTrimming marks the moment Update writes
 * Text, so the resulting change notification is not mistaken for new content. Enabling the
 * property hooks Loaded, Unloaded and a Text change listener. Each of these paths stores the full
 * text and queues Update at Loaded priority, which measures the available width and
 * binary-searches the longest text that fits.
 */
using LannoDor.Extensions;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace LannoDor.Behaviors
{
    public static class TextBlockEx
    {
        private const string Ellipsis = "…";

        /// <summary>
        /// Registered with Inherits, so setting it on an ancestor reaches descendant TextBlocks;
        /// the callback ignores elements that are not TextBlocks.
        /// </summary>
        public static readonly DependencyProperty MiddleTrimmingProperty
            = DependencyProperty.RegisterAttached("MiddleTrimming", typeof(bool), typeof(TextBlockEx),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, OnMiddleTrimmingChanged));

        private static readonly DependencyProperty FullTextProperty
            = DependencyProperty.RegisterAttached("FullText", typeof(string), typeof(TextBlockEx), new PropertyMetadata(null));

        private static readonly DependencyProperty DisplayedTextProperty
            = DependencyProperty.RegisterAttached("DisplayedText", typeof(string), typeof(TextBlockEx), new PropertyMetadata(null));

        private static readonly DependencyProperty IsTrimmingProperty
            = DependencyProperty.RegisterAttached("IsTrimming", typeof(bool), typeof(TextBlockEx), new PropertyMetadata(false));

        private static readonly DependencyPropertyDescriptor TextDescriptor
            = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));

        public static bool GetMiddleTrimming(DependencyObject element) => (bool)element.GetValue(MiddleTrimmingProperty);
        public static void SetMiddleTrimming(DependencyObject element, bool value) => element.SetValue(MiddleTrimmingProperty, value);

        private static void OnMiddleTrimmingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBlock tb)
            {
                return;
            }

            // Handlers are removed first, so setting true twice never subscribes twice; setting
            // false only unhooks and leaves the current, possibly trimmed, text in place.
            tb.Loaded -= OnLoaded;
            tb.Unloaded -= OnUnloaded;
            TextDescriptor.RemoveValueChanged(tb, OnTextChanged);

            if ((bool)e.NewValue)
            {
                tb.SetValue(FullTextProperty, tb.Text);
                tb.Loaded += OnLoaded;
                tb.Unloaded += OnUnloaded;

                // An element that is not yet loaded gets its Text listener from OnLoaded instead.
                if (tb.IsLoaded)
                {
                    TextDescriptor.AddValueChanged(tb, OnTextChanged);
                }

                ScheduleUpdate(tb);
            }
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var tb = (TextBlock)sender;
            TextDescriptor.RemoveValueChanged(tb, OnTextChanged);
            TextDescriptor.AddValueChanged(tb, OnTextChanged);
            // Text that differs from the last displayed result is new content, such as a binding
            // update while unloaded; text equal to it is the trimmed form, so the stored full text
            // is kept.
            if (tb.Text != (string)tb.GetValue(DisplayedTextProperty))
            {
                tb.SetValue(FullTextProperty, tb.Text);
            }
            ScheduleUpdate(tb);
        }

        private static void OnUnloaded(object sender, RoutedEventArgs e)
            => TextDescriptor.RemoveValueChanged((TextBlock)sender, OnTextChanged);

        private static void OnTextChanged(object sender, EventArgs e)
        {
            var tb = (TextBlock)sender;
            if ((bool)tb.GetValue(IsTrimmingProperty))
            {
                return; // our own SetCurrentValue triggered this; ignore
            }

            tb.SetValue(FullTextProperty, tb.Text);
            ScheduleUpdate(tb);
        }

        /// <summary>
        /// Loaded priority runs the update after layout, when ActualWidth and positions are
        /// available.
        /// </summary>
        private static void ScheduleUpdate(TextBlock textBlock)
            => textBlock.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => Update(textBlock)));

        private static void Update(TextBlock textBlock)
        {
            string full = (string)textBlock.GetValue(FullTextProperty) ?? string.Empty;

            var container = textBlock.FindParentControl<ListBoxItem>();
            // Without a ListBoxItem ancestor, with a zero width or while unloaded, nothing is
            // changed and the text stays as it is.
            if (container == null || container.ActualWidth <= 0 || !textBlock.IsLoaded)
            {
                return;
            }

            // Left padding of the ContentPresenter inside the list item.
            var contentPresenter = textBlock.FindParentControl<ContentPresenter>();
            double padding = contentPresenter?.TranslatePoint(new Point(0, 0), container).X ?? 0;
            double textOffset = textBlock.TranslatePoint(new Point(0, 0), container).X;

            // Example: a container 200 wide, a presenter offset of 5 and a text offset of 30 leave
            // 165 available.
            double available = container.ActualWidth - padding - textOffset;

            string result = full;
            if (Measure(textBlock, full) > available)
            {
                // Binary search the largest "keep" that fits.
                int lo = 0, hi = full.Length;
                while (lo < hi)
                {
                    // Rounding mid up makes lo always advance; with lo=4 and hi=5, mid is 5,
                    // whereas (lo+hi)/2 would give 4 and loop forever.
                    int mid = (lo + hi + 1) / 2;
                    if (Measure(textBlock, Shorten(full, mid)) <= available)
                        lo = mid;
                    else
                        hi = mid - 1;
                }
                // lo can fall to 0, leaving only the ellipsis.
                result = Shorten(full, lo);
            }

            // IsTrimming brackets the write so OnTextChanged skips it, and SetCurrentValue leaves
            // any binding on Text in place.
            textBlock.SetValue(IsTrimmingProperty, true);
            textBlock.SetCurrentValue(TextBlock.TextProperty, result);
            textBlock.SetValue(DisplayedTextProperty, result);
            textBlock.SetValue(IsTrimmingProperty, false);
        }

        /// <summary>Keeps <paramref name="keep"/> characters: half at the start, half at the end.</summary>
        private static string Shorten(string text, int keep)
        {
            // Example: keep 5 on "abcdefgh" gives head 3 and tail 2, so "abc…gh"; whitespace
            // trimmed at either cut can make the result shorter still.
            int head = (keep + 1) / 2;
            int tail = keep - head;
            return text.Substring(0, head).TrimEnd()
                 + Ellipsis
                 + text.Substring(text.Length - tail).TrimStart();
        }

        private static double Measure(TextBlock textBlock, string text)
        {
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            var ft = new FormattedText(
                text,
                CultureInfo.CurrentUICulture,
                textBlock.FlowDirection,
                typeface,
                textBlock.FontSize,
                Brushes.Black,
                VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);
            // Uses the TextBlock's own font settings and DPI, and includes trailing whitespace so
            // the measurement matches what is rendered.
            return ft.WidthIncludingTrailingWhitespace;
        }
    }
}
