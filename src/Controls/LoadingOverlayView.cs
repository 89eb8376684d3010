/*
 * Defines a loading overlay control whose Text, ShowStatus and Status are plain dependency
 * properties for its template to use. TextStyle is the only property with logic: it is pushed into
 * the template's PART_Text TextBlock. RefreshStyles does this both when the template is applied
 * and whenever TextStyle changes. The order does not matter, and if the part is missing nothing
 * happens.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Extensions;

namespace LannoDor.Controls
{
    [TemplatePart(Name = TextPart)]
    public class LoadingOverlayView : Control
    {
        private const string TextPart = "PART_Text";
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(LoadingOverlayView), new PropertyMetadata(null));
        /// <summary>
        /// Typed as Visibility, not bool, so it can be bound straight to a Visibility; it defaults
        /// to Collapsed.
        /// </summary>
        public static readonly DependencyProperty ShowStatusProperty = DependencyProperty.Register("ShowStatus", typeof(Visibility), typeof(LoadingOverlayView), new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(string), typeof(LoadingOverlayView), new PropertyMetadata(null));
        public static readonly DependencyProperty TextStyleProperty = DependencyProperty.Register("TextStyle", typeof(Style), typeof(LoadingOverlayView), new PropertyMetadata(null, TextStyleChanged));

        private TextBlock _textContainer;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Visibility ShowStatus
        {
            get { return (Visibility)GetValue(ShowStatusProperty); }
            set { SetValue(ShowStatusProperty, value); }
        }

        public string Status
        {
            get { return (string)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        static LoadingOverlayView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingOverlayView),
                new FrameworkPropertyMetadata(typeof(LoadingOverlayView)));
        }

        /// <summary>
        /// Can run before any template is applied; RefreshStyles then finds no text container and
        /// returns.
        /// </summary>
        private static void TextStyleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((LoadingOverlayView)dependencyObject).RefreshStyles();
        }

        public Style TextStyle
        {
            get
            {
                // Any exception from reading or casting the value is turned into null.
                try { return (Style)GetValue(TextStyleProperty); }
                catch { return null; }
            }
            set { SetValue(TextStyleProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Not validated; without the part, later style changes are ignored.
            _textContainer = this.FindChildControl<TextBlock>(TextPart);

            RefreshStyles();
        }

        private void RefreshStyles()
        {
            if (_textContainer == null)
            {
                return;
            }

            _textContainer.Style = TextStyle;
        }
    }
}
