/*
 * Turns estimate-style smart-path annotations into WPF elements: a text box, a callout box with
 * text, a highlight rectangle, a language-specific legend, a dimension line with extension lines
 * and arrowheads, and a polyline arrow. Most builders parse the annotation's WKT geometry and
 * scale it from normalized coordinates to document size before deriving bounds or points. The
 * grid-based builders then apply the annotation's local render matrix followed by a rotation that
 * undoes the document rotation, and hand the grid to PlaceElementInCanvas. The dimension and arrow
 * builders instead return a bare Path positioned at its geometry bounds. The text and callout
 * builders write FontSize and Text back onto the view model before building the text block.
 */
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Plugin.ResxLocalization;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Helpers.Geometries;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Core.ViewModels.Editor;
using LannoDor.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using TextAlignment = System.Windows.TextAlignment;
using Point = LannoDor.Core.Helpers.Geometries.Point;
using Line = LannoDor.Core.Helpers.Geometries.Line;
using Polyline = LannoDor.Core.Helpers.Geometries.Polyline;
using GeometryCollection = LannoDor.Core.Helpers.Geometries.GeometryCollection;

namespace LannoDor.PlatformIntegrations.Annotations
{
    public static partial class AnnotationHelpers 
    {
        #region LannoDor3
        /// <summary>
        /// Derives a rectangle only when the scaled geometry is a polyline made of exactly one
        /// Line; its origin is the first point and its size is the absolute difference to the
        /// second, so (100,50)-(300,150) gives X 100, Y 50, width 200, height 100. Any other
        /// geometry leaves the rectangle at its default of zero size.
        /// </summary>
        private static FrameworkElement GenerateEstimateText(SmartPathAnnotationViewModel annotation, double scale)
        {
            RectangleF estimateBounds = new();
            var geometry = Wellknown.Parse(annotation.SmartPathAnnotation.GeometryWkt).Scale((decimal)annotation.DocumentSize.Width, (decimal)annotation.DocumentSize.Height);
            // Indexing points[0] and points[1] requires the line to carry at least two points.
            if (geometry is Polyline polyline && polyline.Segments.Count == 1 && polyline.Segments[0] is Line line)
            {
                Client.Entities.Annotations.Point[] points = line.Points.Select(p => new Client.Entities.Annotations.Point((double)p.X, (double)p.Y)).ToArray();

                estimateBounds = new((float)points[0].X, (float)points[0].Y,
                    (float)Math.Abs(points[1].X - points[0].X), (float)Math.Abs(points[1].Y - points[0].Y));
            }

            // With SmartPath3 enabled and usable bounds, the whole element comes from
            // GenerateDynamicTextBox; everything below is the fallback layout.
            if (annotation.SmartPath3Enabled && !estimateBounds.IsEmpty)
            {
                return GenerateDynamicTextBox(annotation, scale, new Rect(estimateBounds.X, estimateBounds.Y, estimateBounds.Width, estimateBounds.Height));
            }

            // Stores 90% of the persisted font size and a non-null text on the view model before
            // the text block is built below; a null persisted text becomes an empty string.
            annotation.FontSize = annotation.SmartPathAnnotation.FontSize * 0.9f;
            annotation.Text = annotation.SmartPathAnnotation.Text ?? "";

            // One sixth of the font size, e.g. 24 gives 4. It is used as a negative top margin and
            // also added to the height, so with bounds height 100 the block is 54 tall and spans
            // from -4 to 50, keeping its bottom at half the bounds height.
            double markerHeight = GetFontSize(annotation) / 6d;
            var textBlock = new System.Windows.Controls.TextBlock()
            {
                Text = annotation.Text,
                Name = "Text",
                TextWrapping = TextWrapping.Wrap,
                ClipToBounds = true,
                FontFamily = TextElementFontFamily,
                FontSize = GetFontSize(annotation),
                Foreground = System.Drawing.ColorTranslator.FromHtml(annotation.SmartPathAnnotation.TextColor).ToBrush(),
                Background = ToFillBrush(annotation.SmartPathAnnotation.FillColor, 0.8),
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight,
                TextAlignment = TextAlignment.Left,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                LineHeight = GetLineHeight(annotation),
                Margin = new Thickness(0, -markerHeight, 0, 0),
                Width = estimateBounds.Width / 2,
                Height = estimateBounds.Height / 2 + markerHeight,
            };

            // Wraps the text block in a grid so that the annotation name, the render transform and
            // the canvas placement apply to the container rather than to the text itself.
            var textGrid = new Grid();
            textGrid.Children.Add(textBlock);
            textGrid.Name = GetUiNameForAnnotation(annotation);

            // TransformGroup applies its children in order, so the local render matrix is applied
            // first and the counter-rotation for the document rotation second.
            var transform = new TransformGroup();
            transform.Children.Add(annotation.LocalRenderMatrix.ToTransform());
            transform.Children.Add(new RotateTransform(-annotation.DocumentRotation));
            textGrid.RenderTransform = transform;
            PlaceElementInCanvas(textGrid, annotation);

            // The annotation's own rotation is applied only to the inner text block, about its
            // top-left corner, after the grid has been placed.
            textBlock.RenderTransform = new RotateTransform(-annotation.Rotation);
            return textGrid;
        }
        /// <summary>
        /// Builds a filled box from the two diagonal points in the WKT with a text block laid out
        /// inside it by GetTextBoundsForEstimateCallout. The text helper receives a quarter of the
        /// already reduced font size: a persisted size of 40 becomes 36 on the view model and 9 for
        /// the bounds.
        /// </summary>
        private static FrameworkElement GenerateEstimateCallout(SmartPathAnnotationViewModel annotation, double scale)
        {
            annotation.FontSize = annotation.SmartPathAnnotation.FontSize * 0.9f;
            annotation.Text = annotation.SmartPathAnnotation.Text ?? "";

            float fontSize = annotation.FontSize / 4;
            var diap = GetDiagonalPointsFromWkt(annotation);
            var textBounds = GetTextBoundsForEstimateCallout(diap, fontSize);
            var rectGeometry = GetAnnotationPathForEstimateCallout(diap);
            // Freezing makes the geometry read-only before it is handed to the Path.
            rectGeometry.Freeze();

            var textBlock = new System.Windows.Controls.TextBlock()
            {
                Text = annotation.Text,
                Name = "Text",
                TextWrapping = TextWrapping.Wrap,
                ClipToBounds = true,
                FontFamily = TextElementFontFamily,
                FontSize = GetFontSize(annotation),
                Foreground = System.Drawing.ColorTranslator.FromHtml(annotation.SmartPathAnnotation.TextColor).ToBrush(),
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight,
                TextAlignment = TextAlignment.Left,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                LineHeight = GetLineHeight(annotation),
                Width = textBounds.Width,
                Height = textBounds.Height,
                Margin = new Thickness(textBounds.X, textBounds.Y, 0, 0)
            };

            // Stretch.Fill scales the frozen geometry to whatever size the Path receives in the
            // grid, and layout rounding and pixel snapping are turned off so the fill edges are
            // not shifted to whole pixels.
            var rect = new System.Windows.Shapes.Path();
            rect.Data = rectGeometry;
            rect.Stretch = Stretch.Fill;
            rect.Fill = System.Drawing.ColorTranslator.FromHtml(annotation.SmartPathAnnotation.FillColor).ToBrush(0.5d);
            rect.UseLayoutRounding = false;
            rect.SnapsToDevicePixels = false;
            rect.DataContext = annotation;

            // Grid children are drawn in insertion order, so the rectangle goes first and the text
            // renders on top of it.
            var grid = new Grid();
            grid.Children.Add(rect);
            grid.Children.Add(textBlock);
            grid.Name = GetUiNameForAnnotation(annotation);

            // Uses the same transform order as the text builder, with no separate rotation of the
            // text block.
            var transform = new TransformGroup();
            transform.Children.Add(annotation.LocalRenderMatrix.ToTransform());
            transform.Children.Add(new RotateTransform(-annotation.DocumentRotation));
            grid.RenderTransform = transform;
            PlaceElementInCanvas(grid, annotation);

            return grid;
        }
        /// <summary>
        /// Outlines the same single-line bounds as the text builder, at half their width and
        /// height, with a 1-unit stroke in the line color and the fill color brushed with 0.2. If
        /// the geometry is not a single Line, the rectangle ends up 0 by 0.
        /// </summary>
        private static FrameworkElement GenerateEstimateHighlight(SmartPathAnnotationViewModel annotation, double scale)
        {
            RectangleF estimateBounds = new();
            var geometry = Wellknown.Parse(annotation.SmartPathAnnotation.GeometryWkt).Scale((decimal)annotation.DocumentSize.Width, (decimal)annotation.DocumentSize.Height);
            if (geometry is Polyline polyline && polyline.Segments.Count == 1 && polyline.Segments[0] is Line line)
            {
                Client.Entities.Annotations.Point[] points = line.Points.Select(p => new Client.Entities.Annotations.Point((double)p.X, (double)p.Y)).ToArray();

                estimateBounds = new((float)points[0].X, (float)points[0].Y,
                    (float)Math.Abs(points[1].X - points[0].X), (float)Math.Abs(points[1].Y - points[0].Y));
            }

            var rect = new System.Windows.Shapes.Rectangle();
            rect.Width = estimateBounds.Width / 2;
            rect.Height = estimateBounds.Height / 2;
            rect.Stroke = System.Drawing.ColorTranslator.FromHtml(annotation.SmartPathAnnotation.LineColor).ToBrush();
            rect.StrokeThickness = 1;
            rect.Stretch = Stretch.Fill;
            rect.Fill = System.Drawing.ColorTranslator.FromHtml(annotation.SmartPathAnnotation.FillColor).ToBrush(0.2f);
            rect.UseLayoutRounding = false;
            rect.SnapsToDevicePixels = false;
            rect.DataContext = annotation;

            var grid = new Grid();
            grid.Name = GetUiNameForAnnotation(annotation);
            grid.Children.Add(rect);

            var transform = new TransformGroup();
            transform.Children.Add(annotation.LocalRenderMatrix.ToTransform());
            transform.Children.Add(new RotateTransform(-annotation.DocumentRotation));
            grid.RenderTransform = transform;
            PlaceElementInCanvas(grid, annotation);
            return grid;
        }
        /// <summary>
        /// Shows a legend template that is not sized from the geometry; only the top-left corner of
        /// the line bounds is used, as the canvas position.
        /// </summary>
        private static FrameworkElement GenerateEstimateLegend(SmartPathAnnotationViewModel annotation,double scale)
        {
            RectangleF estimateBounds = new();
            var geometry = Wellknown.Parse(annotation.SmartPathAnnotation.GeometryWkt).Scale((decimal)annotation.DocumentSize.Width, (decimal)annotation.DocumentSize.Height);
            if (geometry is Polyline polyline && polyline.Segments.Count == 1 && polyline.Segments[0] is Line line)
            {
                Client.Entities.Annotations.Point[] points = line.Points.Select(p => new Client.Entities.Annotations.Point((double)p.X, (double)p.Y)).ToArray();

                estimateBounds = new((float)points[0].X, (float)points[0].Y,
                    (float)Math.Abs(points[1].X - points[0].X), (float)Math.Abs(points[1].Y - points[0].Y));
            }

            // The provider resolved from the IoC container must be an MvxResxTextProvider, or the
            // member access on the null result of the cast throws. Only "en", compared
            // case-insensitively, selects the English template; every other language gets the
            // French one.
            var contentTemplate = (Mvx.IoCProvider.Resolve<IMvxTextProvider>() as MvxResxTextProvider)
                .CurrentLanguage.TwoLetterISOLanguageName.Equals("en", StringComparison.OrdinalIgnoreCase)
                ? (DataTemplate)Application.Current.FindResource("EstimateLegendEnIcon")
                : (DataTemplate)Application.Current.FindResource("EstimateLegendFrIcon");

            // The content is drawn at twice its template size, scaled from its top-left corner.
            var featureLegendContentControl = new ContentControl()
            {
                ContentTemplate = contentTemplate,
                RenderTransformOrigin = new System.Windows.Point(0, 0),
                RenderTransform = new ScaleTransform(2, 2)
            };

            var estimateLegendBaseSize = contentTemplate.GetDataTemplateBaseSize();
            // The legend bounding box is four times the template's base size in each direction,
            // e.g. a 50 by 20 base gives 200 by 80. This size is pushed to the view model before
            // the grid is built.
            int estimateLegendWidth = (int)(2 * estimateLegendBaseSize.Width * 2);
            int estimateLegendHeight = (int)(2 * estimateLegendBaseSize.Height * 2); ;

            annotation.UpdateLegendBoundingBoxWithSize(estimateLegendWidth, estimateLegendHeight);

            var grid = new Grid();
            grid.Name = GetUiNameForAnnotation(annotation);
            grid.Children.Add(featureLegendContentControl);

            var transform = new TransformGroup();
            transform.Children.Add(annotation.LocalRenderMatrix.ToTransform());
            transform.Children.Add(new RotateTransform(-annotation.DocumentRotation));
            grid.RenderTransform = transform;

            // The canvas position comes from the bounds corner, or 0,0 when the geometry was not a
            // single line, and is set before PlaceElementInCanvas runs.
            Canvas.SetLeft(grid, (double)estimateBounds.Left);
            Canvas.SetTop(grid, (double)estimateBounds.Top);
            PlaceElementInCanvas(grid, annotation);

            return grid;
        }
        /// <summary>
        /// Expects a GeometryCollection whose first three members are points: the two measured
        /// endpoints and a point saying where the dimension line should sit. Anything other than a
        /// GeometryCollection produces a collapsed, zero-size Path. A collection with fewer than
        /// three members, or with non-points in those slots, fails on indexing or on the null cast.
        /// </summary>
        private static FrameworkElement GenerateEstimateDimension(SmartPathAnnotationViewModel annotation, double scale)
        {
            List<System.Windows.Media.PathFigure> pathFigures = new();
            if (Wellknown.Parse(annotation.SmartPathAnnotation.GeometryWkt).Scale((decimal)annotation.DocumentSize.Width, (decimal)annotation.DocumentSize.Height) is GeometryCollection geometryCollection)
            {
                var firstGeom = geometryCollection.Geometries[0] as Point;
                var secondGeom = geometryCollection.Geometries[1] as Point;
                var arrowPoint = geometryCollection.Geometries[2] as Point;

                // The dimension line is the segment between the endpoints, shifted by the offset
                // from their midpoint to the arrow point. For (0,0), (100,0) and arrow (50,30),
                // the midpoint is (50,0), the offset is (0,30) and the line runs from (0,30) to
                // (100,30). The int casts truncate the shifted coordinates.
                var middlePoint = new Point((firstGeom.X + secondGeom.X) / 2, (firstGeom.Y + secondGeom.Y) / 2);
                var offsetX = arrowPoint.X - middlePoint.X;
                var offsetY = arrowPoint.Y - middlePoint.Y;

                var segmentsCollection = new System.Windows.Media.PathSegmentCollection();
                var line = new LannoDor.Client.Entities.Annotations.Line(new LannoDor.Client.Entities.Annotations.Point((int)(firstGeom.X + offsetX), (int)(firstGeom.Y + offsetY)), new LannoDor.Client.Entities.Annotations.Point((int)(secondGeom.X + offsetX), (int)(secondGeom.Y + offsetY)), string.Empty);
                segmentsCollection.AddLine(line.End.ToWindowsPoint());
                pathFigures.Add(new System.Windows.Media.PathFigure(line.Start.ToWindowsPoint(), segmentsCollection, false));

                // Two extension lines join each measured endpoint to the matching end of the
                // shifted dimension line.
                var segmentsCollection2 = new System.Windows.Media.PathSegmentCollection();
                var line2 = new LannoDor.Client.Entities.Annotations.Line(ToSuPoint(firstGeom), line.Start, string.Empty);
                segmentsCollection2.AddLine(line2.End.ToWindowsPoint());
                pathFigures.Add(new System.Windows.Media.PathFigure(firstGeom.ToWindowsPoint(), segmentsCollection2, false));

                var segmentsCollection3 = new System.Windows.Media.PathSegmentCollection();
                var line3 = new LannoDor.Client.Entities.Annotations.Line(secondGeom.ToSuPoint(), line.End, string.Empty);
                segmentsCollection3.AddLine(line3.End.ToWindowsPoint());
                pathFigures.Add(new System.Windows.Media.PathFigure(secondGeom.ToWindowsPoint(), segmentsCollection3, false));

                var start = line.Start.ToWindowsPoint();
                var end = line.End.ToWindowsPoint();
                // Arrowheads are sized from half the clamped stroke width: thickness 4 at scale 2
                // gives 2, then 1, so the head is 10 long and 5 wide. Each side comes back as
                // three points, drawn as an open two-segment figure.
                var scaledStrokeThickness = Math.Max(1, (double)annotation.Thickness / scale) * 0.5;

                var v1 = end - start;
                var transform2 = GetTransformForStartPoint(start, v1);
                var (leftSide, rightSide) = GetArrowPoints(v1.Length, scaledStrokeThickness * 10.0, scaledStrokeThickness * 5.0, transform2);


                var leftSegmentsCollection = new System.Windows.Media.PathSegmentCollection();
                leftSegmentsCollection.AddLine(leftSide.Item2);
                leftSegmentsCollection.AddLine(leftSide.Item3);
                pathFigures.Add(leftSegmentsCollection.ToPathFigure(leftSide.Item1, false));

                var rightSegmentsCollection = new System.Windows.Media.PathSegmentCollection();
                rightSegmentsCollection.AddLine(rightSide.Item2);
                rightSegmentsCollection.AddLine(rightSide.Item3);
                pathFigures.Add(rightSegmentsCollection.ToPathFigure(rightSide.Item1, false));
            }

            // The stroke drawn here uses the full clamped thickness, not the halved value used to
            // size the arrowheads. Dividing by the scale keeps the on-screen width roughly
            // constant, with a floor of 1.
            if (pathFigures.Any())
            {
                double strokeThickness = Math.Max(1, (double)annotation.Thickness / scale);
                System.Windows.Media.PathGeometry geometry = new System.Windows.Media.PathGeometry(pathFigures);
                geometry.Freeze();

                System.Windows.Shapes.Path path = new System.Windows.Shapes.Path
                {
                    Data = geometry,
                    Stretch = Stretch.Fill,
                    StrokeThickness = strokeThickness,
                    Opacity = 1,
                    IsHitTestVisible = false
                };
                var strokeColor = System.Drawing.ColorTranslator.FromHtml(annotation.SmartPathAnnotation.LineColor);
                float opacity = 0.7f;
                // Only the EstimateDimension type is stroked at 0.7 opacity; other annotation
                // types routed here get a full-strength brush.
                path.Stroke = annotation.AnnotationType == AnnotationType.EstimateDimension ? strokeColor.ToBrush(opacity) : strokeColor.ToBrush();

                path.StrokeLineJoin = System.Windows.Media.PenLineJoin.Round;
                path.StrokeDashCap = System.Windows.Media.PenLineCap.Round;
                path.StrokeStartLineCap = System.Windows.Media.PenLineCap.Round;
                path.StrokeEndLineCap = System.Windows.Media.PenLineCap.Round;
                path.StrokeMiterLimit = 5;
                path.UseLayoutRounding = false;
                path.SnapsToDevicePixels = false;
                path.Name = GetUiNameForAnnotation(annotation);
                path.DataContext = annotation;
                // The geometry bounds exclude the stroke, so the element is moved up and left by
                // half the stroke width to keep the outer edge of the stroke at the geometry's
                // edge. For example, bounds left 0 with stroke 2 gives Canvas.Left -1.
                var pathBounds = path.Data.Bounds;
                var offset = path.StrokeThickness / 2.0;
                var offsetx = pathBounds.Left - offset;
                var offsety = pathBounds.Top - offset;
                Canvas.SetLeft(path, offsetx);
                Canvas.SetTop(path, offsety);
                return path;
            }
            return new System.Windows.Shapes.Path() { Name = GetUiNameForAnnotation(annotation), Visibility = System.Windows.Visibility.Collapsed, Width = 0, Height = 0 };
        }
        /// <summary>
        /// Draws an open polyline through the ordered points, with an arrowhead at the first point
        /// that points away from the second. Both the stroke thickness and the head length are
        /// halved from the values the view model returns. With fewer than two points, a collapsed
        /// zero-size Path is returned.
        /// </summary>
        private static FrameworkElement GenerateEstimateArrow(SmartPathAnnotationViewModel annotation, double scale)
        {
            List<System.Windows.Media.PathFigure> pathFigures = new();

            var geometry = Wellknown.Parse(annotation.SmartPathAnnotation.GeometryWkt).Scale((decimal)annotation.DocumentSize.Width, (decimal)annotation.DocumentSize.Height);
            double strokeThickness = annotation.GetArrowStrokeThickness(scale) * 0.5;

            var points = geometry.GetOrderedPoints();
            if (points.Count >= 2)
            {
                var mainSegments = new System.Windows.Media.PathSegmentCollection();
                // The main figure starts at points[0] and adds one line segment per remaining
                // point, so three points give two segments.
                for (int i = 1; i < points.Count; i++)
                {
                    mainSegments.AddLine(points[i].ToWindowsPoint());
                }
                pathFigures.Add(new System.Windows.Media.PathFigure(points[0].ToWindowsPoint(),
                    segments: mainSegments,
                    closed: false));

                var (tipWk, tailWk) = (points[0].ToWindowsPoint(), points[1].ToWindowsPoint());
                var v = tipWk - tailWk;
                // When the first two points coincide there is no direction to aim along, so the
                // head is skipped and only the polyline is drawn.
                if (v.Length > 0)
                {
                    double headLen = annotation.GetArrowHeadLength(scale) * 0.5;
                    // WingPoints returns the two points that form the head, each a head length
                    // back from the tip and 28 degrees off the shaft. The head figure runs from
                    // one wing to the tip and on to the other wing without closing.
                    var ((ux, uy), (vx, vy)) = ArrowHeadHelper.WingPoints((tipWk.X, tipWk.Y), (tailWk.X, tailWk.Y), headLength: headLen, headHalfAngleDeg: 28);

                    var headSegments = new System.Windows.Media.PathSegmentCollection();
                    headSegments.AddLine(new System.Windows.Point(tipWk.X, tipWk.Y));
                    headSegments.AddLine(new System.Windows.Point(vx, vy));
                    pathFigures.Add(new System.Windows.Media.PathFigure(
                        new System.Windows.Point(ux, uy),
                        segments: headSegments,
                        closed: false));

                }
            }

            if (pathFigures.Any())
            {
                System.Windows.Media.PathGeometry geometry1 = new System.Windows.Media.PathGeometry(pathFigures);
                geometry1.Freeze();

                System.Windows.Shapes.Path path = new System.Windows.Shapes.Path
                {
                    Data = geometry1,
                    Stretch = Stretch.Fill,
                    StrokeThickness = strokeThickness,
                    Opacity = 1,
                    IsHitTestVisible = false
                };

                var strokeColor = System.Drawing.ColorTranslator.FromHtml(annotation.SmartPathAnnotation.LineColor);
                path.Stroke = strokeColor.ToBrush();
                path.StrokeLineJoin = System.Windows.Media.PenLineJoin.Round;
                path.StrokeDashCap = System.Windows.Media.PenLineCap.Round;
                path.StrokeStartLineCap = System.Windows.Media.PenLineCap.Round;
                path.StrokeEndLineCap = System.Windows.Media.PenLineCap.Round;
                path.StrokeMiterLimit = 5;
                path.UseLayoutRounding = false;
                path.SnapsToDevicePixels = false;
                path.Name = GetUiNameForAnnotation(annotation);
                path.DataContext = annotation;
                // Asks WPF to cache the rendered path as a bitmap instead of redrawing the
                // geometry each frame.
                System.Windows.Media.RenderOptions.SetCachingHint(path, System.Windows.Media.CachingHint.Cache);
                // Gives the element at least a 1 by 1 size even when the geometry bounds are flat
                // in one direction.
                path.MinWidth = 1;
                path.MinHeight = 1;

                // Positioned like the dimension path: the geometry's top-left corner minus half
                // the stroke width, so the outer edge of the stroke lines up with the geometry
                // bounds.
                var pathBounds = path.Data.Bounds;
                var offset = path.StrokeThickness / 2.0;
                var offsetx = pathBounds.Left - offset;
                var offsety = pathBounds.Top - offset;
                Canvas.SetLeft(path, offsetx);
                Canvas.SetTop(path, offsety);
                return path;
            }
            return new System.Windows.Shapes.Path() { Name = GetUiNameForAnnotation(annotation), Visibility = System.Windows.Visibility.Collapsed, Width = 0, Height = 0 };
        }

        #endregion 
    }
    
}
