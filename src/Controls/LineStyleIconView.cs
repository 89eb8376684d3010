/*
 * Draws a horizontal sample of a LineStyle, centred in the element and scaled to its size.
 * LineStyleIcon.ForStroke supplies the geometry: cap kind, stroke width, dash pattern and lengths.
 * OnRender turns these into a WPF Pen. Both properties are registered with AffectsRender, so
 * changing either one redraws the sample.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Helpers;
using Point = System.Windows.Point;

namespace LannoDor.Controls
{
    public class LineStyleIconView : FrameworkElement
    {
        public static readonly DependencyProperty LineStyleProperty =
            DependencyProperty.Register(
                nameof(LineStyle), typeof(LineStyle), typeof(LineStyleIconView),
                new FrameworkPropertyMetadata(default(LineStyle), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register(
                nameof(Stroke), typeof(Brush), typeof(LineStyleIconView),
                new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.AffectsRender));

        private const double StrokeHeightRatio = 0.09;
        private const double UsableWidthRatio = 0.8;

        public LineStyle LineStyle
        {
            get { return (LineStyle)GetValue(LineStyleProperty); }
            set { SetValue(LineStyleProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double width = ActualWidth;
            double height = ActualHeight;
            // Nothing is drawn before the element has a real size.
            if (width <= 0 || height <= 0) return;

            float length = (float)(width * UsableWidthRatio);
            // The stroke is 9% of the height, capped at length/11. Example: 100×20 gives a length
            // of 80 and min(1.8, 80/11 ≈ 7.27), so 1.8.
            float strokeWidth = (float)Math.Min(height * StrokeHeightRatio, length / (12f - 1f));
            var icon = LineStyleIcon.ForStroke(LineStyle, length, strokeWidth);

            var capStyle = icon.Cap == LineCapKind.Round
                ? PenLineCap.Round
                : PenLineCap.Flat;
            var pen = new Pen(Stroke, icon.StrokeWidth)
            {
                StartLineCap = capStyle,
                EndLineCap = capStyle,
                DashCap = capStyle,
            };
            if (!icon.IsSolid)
            {
                // WPF dash lengths are in multiples of the pen thickness, so each dash value is
                // divided by StrokeWidth.
                pen.DashStyle = new DashStyle(
                    icon.Dashes.Select<float, double>(d => d / icon.StrokeWidth), 0);
            }

            // Centres the sample; with width 100 and a length of 80 it starts at x = 10.
            double startX = (width - icon.Length) / 2;
            double y = height / 2;
            // Guidelines on the stroke's top and bottom edges snap it to device pixels so thin
            // lines stay sharp; Pop removes them after drawing.
            drawingContext.PushGuidelineSet(new GuidelineSet(
                null, [y - icon.StrokeWidth / 2, y + icon.StrokeWidth / 2]));
            drawingContext.DrawLine(pen, new Point(startX, y), new Point(startX + icon.PathLength, y));
            drawingContext.Pop();
        }
    }
}
