/*
 * A TextBlock that shows its Text with a background brush behind every stretch matched by a set of
 * search terms. All five dependency properties share one change callback. It copies the string
 * into the base TextBlock text and then, when there is text, rebuilds the inlines. The matching
 * itself comes from RegexUtilities.GetTextHighlightMatchIterator, which receives the terms and
 * both ignore flags. The control walks that helper's matches, alternating plain strings and
 * highlighted Runs.
 */
using LannoDor.Core.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace LannoDor.Controls
{
    public class HighlightedTextBlock : System.Windows.Controls.TextBlock
    {
        #region Properties
        /// <summary>
        /// The terms to highlight
        /// </summary>
        public IEnumerable<string> HighlightedTerms
        {
            get => GetValue(HighlightedTermsProperty) as IEnumerable<string>;
            set => this.SetValue(HighlightedTermsProperty, value);
        }
        /// <summary>
        /// Registered with no default, so it is null until set; UpdateInlines treats null, an empty
        /// sequence or a null first term as nothing to highlight.
        /// </summary>
        public static readonly DependencyProperty HighlightedTermsProperty =
            DependencyProperty.Register("HighlightedTerms", typeof(IEnumerable<string>),
                typeof(HighlightedTextBlock), new PropertyMetadata(new PropertyChangedCallback(HighlightedPropertyChanged)));

        /// <summary>
        /// The highlight brush
        /// </summary>
        public Brush HighlightBrush
        {
            get => GetValue(HighlightBrushProperty) as Brush;
            set => this.SetValue(HighlightBrushProperty, value);
        }
        /// <summary>
        /// Defaults to null, and while it is null only the plain text is shown.
        /// </summary>
        public static readonly DependencyProperty HighlightBrushProperty =
            DependencyProperty.Register("HighlightBrush", typeof(Brush),
                typeof(HighlightedTextBlock), new PropertyMetadata(new PropertyChangedCallback(HighlightedPropertyChanged)));

        /// <summary>
        /// Ignoring diacritics
        /// </summary>
        public bool IgnoreDiacritics
        {
            get => (bool)GetValue(IgnoreDiacriticsProperty);
            set => this.SetValue(IgnoreDiacriticsProperty, value);
        }

        /// <summary>
        /// Defaults to true and is only passed through to the regex helper.
        /// </summary>
        public static readonly DependencyProperty IgnoreDiacriticsProperty =
            DependencyProperty.Register("IgnoreDiacritics", typeof(bool),
                typeof(HighlightedTextBlock), new PropertyMetadata(true, new PropertyChangedCallback(HighlightedPropertyChanged)));

        /// <summary>
        /// Ignoring case
        /// </summary>
        public bool IgnoreCase
        {
            get => (bool)GetValue(IgnoreCaseProperty);
            set => this.SetValue(IgnoreCaseProperty, value);
        }

        /// <summary>
        /// Defaults to true and, like IgnoreDiacritics, is only passed through to the regex helper.
        /// </summary>
        public static readonly DependencyProperty IgnoreCaseProperty =
            DependencyProperty.Register("IgnoreCase", typeof(bool),
                typeof(HighlightedTextBlock), new PropertyMetadata(true, new PropertyChangedCallback(HighlightedPropertyChanged)));

        /// <summary>
        /// The text to be displayed
        /// </summary>
        public new string Text
        {
            get => (string)GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        /// <summary>
        /// Hides TextBlock.TextProperty with a separate property that holds the source string,
        /// default empty; the inherited property only receives a copy in the callback.
        /// </summary>
        public static readonly new DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string),
                typeof(HighlightedTextBlock), new PropertyMetadata("", new PropertyChangedCallback(HighlightedPropertyChanged)));
        #endregion

        #region Methods
        /// <summary>
        /// Runs for a change to any of the five properties, so a new brush or flag re-highlights
        /// the current text just as a new text does.
        /// </summary>
        private static void HighlightedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighlightedTextBlock sender = d as HighlightedTextBlock;
            // The base Text shows the plain text; it stays that way when UpdateInlines finds no
            // brush or no terms.
            ((TextBlock)sender).Text = sender.Text;

            // For null or empty text the base text was already cleared above, so there is nothing
            // to split.
            if (!string.IsNullOrEmpty(sender.Text))
            {
                sender.UpdateInlines();
            }
        }

        /// <summary>
        /// True only while UpdateInlines is rebuilding, so a nested call during the rebuild does
        /// nothing.
        /// </summary>
        bool _updatingInlines = false;

        public HighlightedTextBlock() : base() { }

        /// <summary>
        /// Example: Text "apple pie" with a match "pie" at 6, length 3, adds "apple ", a
        /// highlighted "pie", then the empty remainder.
        /// </summary>
        private void UpdateInlines()
        {
            // Prevent recursion
            if (_updatingInlines == false && HighlightBrush != null && this.HighlightedTerms?.FirstOrDefault() != null)
            {
                _updatingInlines = true;

                string text = this.Text;
                // The match indices refer to this.Text, which is why the local copy above is the
                // string that gets cut up.
                Match thisMatch = RegexUtilities.GetTextHighlightMatchIterator(this.Text, HighlightedTerms, IgnoreDiacritics, IgnoreCase);
                int beginIndex = 0;
                // Removes the single plain run left by the base text assignment before the pieces
                // are added.
                this.Inlines.Clear();

                while (thisMatch.Success)
                {
                    // Text before the match
                    string inlineTextBackgroundPrevious = text.Substring(beginIndex, thisMatch.Index - beginIndex);
                    // Matched text
                    string inlineHighlightedText = text.Substring(thisMatch.Index, thisMatch.Length);
                    Run inlineHighlighted = new Run(inlineHighlightedText) { Background = HighlightBrush };

                    // The preceding piece may be empty, for a match at index 0 or one directly
                    // after another.
                    this.Inlines.Add(inlineTextBackgroundPrevious);
                    this.Inlines.Add(inlineHighlighted);
                    // Moves past the match; Substring stays in range because NextMatch returns
                    // matches in increasing, non-overlapping order.
                    beginIndex = thisMatch.Index + inlineHighlightedText.Length;
                    thisMatch = thisMatch.NextMatch();
                }

                // Remaining non highlighted text
                this.Inlines.Add(text.Substring(beginIndex, text.Length - beginIndex));

                _updatingInlines = false;
            }
        }
        #endregion
    }
}
