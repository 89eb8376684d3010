/*
 * Shows a glyph inside a bordered box whose border and glyph colors come from string properties.
 * Changing any of the four properties calls UpdateVisuals, but only after OnApplyTemplate has
 * found the three named template parts. OnApplyTemplate then runs UpdateVisuals itself, so values
 * set before the template still appear. UpdateVisuals turns the color strings into brushes and
 * asks TakeoffHelpers for the glyph. It also gives one drawing tool id different padding, a
 * smaller font and a left rule.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LannoDor.Extensions;
using LannoDor.Helpers;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;

namespace LannoDor.Controls
{
    /// <summary>
    /// Names of the template parts read in OnApplyTemplate; a template supplies two Borders and a
    /// TextBlock under these names.
    /// </summary>
    [TemplatePart(Name = BorderPart, Type = typeof(Border))]
    [TemplatePart(Name = LinearWithDropBorderPart, Type = typeof(Border))]
    [TemplatePart(Name = IconPart, Type = typeof(TextBlock))]
    public class TakeoffIconView : Control
    {
        private const string BorderPart = "PART_Border";
        private const string LinearWithDropBorderPart = "PART_LinearWithDropBorder";
        private const string IconPart = "PART_Icon";

        public static readonly DependencyProperty SymbolUnicodeProperty = DependencyProperty.Register(
            "SymbolUnicode",
            typeof (string),
            typeof (TakeoffIconView),
            new PropertyMetadata(default(string), OnVisualPropertyChanged));
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor",
            typeof(string),
            typeof(TakeoffIconView),
            new PropertyMetadata(default(string), OnVisualPropertyChanged));
        public static readonly DependencyProperty DrawingToolIdProperty = DependencyProperty.Register(
            "DrawingToolId",
            typeof(int),
            typeof(TakeoffIconView),
            new PropertyMetadata(default(int), OnVisualPropertyChanged));
        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register(
            "FillColor",
            typeof(string),
            typeof(TakeoffIconView),
            new PropertyMetadata(default(string), OnVisualPropertyChanged));

        /// <summary>
        /// Skips updates until OnApplyTemplate has filled the part fields; the first template
        /// application catches up.
        /// </summary>
        private static void OnVisualPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (TakeoffIconView)d;
            if (view._borderContainer != null)
                view.UpdateVisuals();
        }

        private Border _borderContainer;
        private Border _linearWithDropBorderContainer;
        private TextBlock _iconContainer;

        static TakeoffIconView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof (TakeoffIconView),
                new FrameworkPropertyMetadata(typeof (TakeoffIconView)));
        }

        public string SymbolUnicode
        {
            get { return (string)GetValue(SymbolUnicodeProperty); }
            set { SetValue(SymbolUnicodeProperty, value); }
        }

        public int DrawingToolId
        {
            get { return (int)GetValue(DrawingToolIdProperty); }
            set { SetValue(DrawingToolIdProperty, value); }
        }

        public string LineColor
        {
            get { return (string)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        public string FillColor
        {
            get { return (string)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is located by name through FindChildControl and passed through
            // ValidateNotNull with its part name.
            _borderContainer = this.FindChildControl<Border>(BorderPart)
                .ValidateNotNull(BorderPart);
            _linearWithDropBorderContainer = this.FindChildControl<Border>(LinearWithDropBorderPart)
                .ValidateNotNull(LinearWithDropBorderPart);
            _iconContainer = this.FindChildControl<TextBlock>(IconPart)
                .ValidateNotNull(IconPart);

            UpdateVisuals();
        }

        private void UpdateVisuals()
        {
            // Null, blank or "trans" means transparent. Anything else goes to
            // ColorTranslator.FromHtml, for example "#00FF00" or a named color such as "Red".
            var lineColor = string.IsNullOrWhiteSpace(LineColor) || LineColor == "trans" ? Color.Transparent : ColorTranslator.FromHtml(LineColor);
            var fillColor = string.IsNullOrWhiteSpace(FillColor) || FillColor == "trans" ? Color.Transparent : ColorTranslator.FromHtml(FillColor);
            var glyph = TakeoffHelpers.GetGlyph(SymbolUnicode, DrawingToolId);

            _borderContainer.BorderBrush = lineColor.ToBrush();
            
            _iconContainer.Text = glyph;
            // A transparent fill falls back to the line color for the glyph. For example,
            // LineColor "#0000FF" with FillColor "trans" draws a blue glyph in a blue border.
            _iconContainer.Foreground = fillColor == Color.Transparent ? lineColor.ToBrush() : fillColor.ToBrush();
            
            // Starts from the unset size, so updating again does not shrink the font twice.
            _iconContainer.ClearValue(TextBlock.FontSizeProperty);

            // Tool id 26 alone gets vertical padding, a font one unit smaller than the style's,
            // and a 2 pixel left rule in the line color on the second border.
            if (DrawingToolId == 26)
            {
                _borderContainer.Padding = new Thickness(2, 4, 2, 4);
                _iconContainer.FontSize -= 1;
                _linearWithDropBorderContainer.BorderBrush = lineColor.ToBrush();
                _linearWithDropBorderContainer.BorderThickness = new Thickness(2, 0, 0, 0);
                _linearWithDropBorderContainer.Padding = new Thickness(2, 0, 0, 0);
            }
            else
            {
                // Other ids clear those local values, so the template's values apply again after
                // switching away from 26.
                _borderContainer.ClearValue(Border.PaddingProperty);
                _linearWithDropBorderContainer.ClearValue(Border.BorderBrushProperty);
                _linearWithDropBorderContainer.ClearValue(Border.BorderThicknessProperty);
                _linearWithDropBorderContainer.ClearValue(Border.PaddingProperty);
            }
        }
    }
}
