/*
 * Builds the WPF elements that draw annotations on a document canvas. These cover smart-path
 * takeoff lines and their drop glyphs, general shape paths, hyperlink clouds with a badge, and
 * photo and issue icons, along with a few small point and geometry helpers. Smart-path geometry
 * comes in as WKT, is parsed, scaled by the document size, and then becomes either PathFigures or
 * centred TextBlocks. Most builders name the element with GetUiNameForAnnotation so it can be
 * found again, and several write RenderBoundingBox back onto the view model. That box is kept at
 * twice canvas units: values are doubled when stored and halved when read. When no geometry can be
 * built, a collapsed zero-size Path with the same name is returned instead.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Extensions.Logging;
using SentryClient = Sentry.SentrySdk;
using LannoDor.Extensions;
using LannoDor.Core.Helpers.Geometries;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Core.ViewModels.Editor;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Helpers;
using LannoDor.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Matrix = System.Windows.Media.Matrix;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Path = System.Windows.Shapes.Path;
using Size = System.Windows.Size;
using Brushes = System.Windows.Media.Brushes;
using Pen = System.Windows.Media.Pen;
using GeometryCollection = LannoDor.Core.Helpers.Geometries.GeometryCollection;
using Polyline = LannoDor.Core.Helpers.Geometries.Polyline;

namespace LannoDor.PlatformIntegrations.Annotations
{
    public static partial class AnnotationHelpers
    {
        /// <summary>
        /// Draws a smart-path takeoff line as one open stroked figure. Circular curves in the
        /// parsed collection become ArcSegments, line strings become LineSegments, and all of them
        /// go into a single figure. The element is placed on the canvas at its stroke-inclusive
        /// bounds, and RenderBoundingBox is updated as a side effect.
        /// </summary>
        private static FrameworkElement GenerateEstimateLinearWithDropPath(SmartPathAnnotationViewModel annotation,
            double scale)
        {
            var path = new List<PathFigure>();

            var progressPath = new GeometryGroup();
            // The WKT is scaled by the document's width and height before use, so the drawn
            // coordinates are in document space.
            var smartPath = Wellknown
                .Parse(annotation.SmartPathGeometry.GeometryWkt)
                .Scale((decimal)annotation.DocumentSize.Width, (decimal)annotation.DocumentSize.Height);
            var annotationColor = ColorTranslator.FromHtml(annotation.SmartPathGeometry.LineColor);

            // Only a GeometryCollection is handled. Any other parsed geometry leaves path empty,
            // and the collapsed placeholder at the end is returned.
            if (smartPath is GeometryCollection gc)
            {
                // One segment collection is shared by every line string, so they all join into a
                // single continuous figure. Later strings continue from the previous segment's end
                // point.
                var segments = new PathSegmentCollection();
                Client.Entities.Annotations.Point figurePoint = null;

                foreach (var smartGeometry in gc.Geometries)
                {
                    if (smartGeometry is ILineString lineString)
                    {
                        var points = lineString.GetPoints();
                        var suPts = points.Select(p => p.ToSuPoint()).ToArray();
                        // The figure starts at the first point of the first line string. If the
                        // collection holds no line strings, this stays null and no figure is
                        // added below.
                        figurePoint ??= suPts.First();

                        if (smartGeometry is CircularCurve)
                        {
                            // The arc is built from the first three points. Its end point and
                            // radius feed the ArcSegment, and the same radius is used for both
                            // axes. Angle() is converted from radians to degrees, so π/2 becomes
                            // 90.
                            var arc = new Arc(points[0], points[1], points[2]);
                            var circle = arc.Circle();
                            segments.Add(
                                new ArcSegment(
                                    arc.End.ToWindowsPoint(),
                                    new Size((double)circle.Radius, (double)circle.Radius),
                                    (double)arc.Angle() * (180 / Math.PI),
                                    arc.IsMajor(),
                                    arc.IsCounterClockwise() ? SweepDirection.Counterclockwise : SweepDirection.Clockwise,
                                    true));
                        }

                        if (smartGeometry is LannoDor.Core.Helpers.Geometries.Line)
                        {
                            // Pairs each point with its predecessor. For points p0..p3 this gives
                            // Line(p0,p1), Line(p1,p2) and Line(p2,p3). Only each End is added, so
                            // the segments run to p1, p2 and p3 from the current point.
                            var lines = suPts.Skip(1).Select((p, i) => new Client.Entities.Annotations.Line(suPts[i], p)).ToArray();
                            foreach (var l in lines)
                                segments.AddLine(l.End.ToWindowsPoint());
                        }
                    }
                }

                // The figure is left open (isClosed false), so the stroke does not join the last
                // point back to the first.
                if (figurePoint != null)
                    path.Add(new PathFigure(figurePoint.ToWindowsPoint(), segments, false));
            }

            if (path.Any())
            {
                // Size id 4 uses half the annotation thickness whatever the zoom. Any other size
                // divides by scale, so a thickness of 4 at scale 2 gives a stroke of 2.
                var strokeThickness = annotation.SmartPathGeometry.SymbolTypeSizeId == 4
                        ? annotation.Thickness / 2f
                        : annotation.Thickness / scale;

                var geometry = new PathGeometry(path);
                progressPath.Children.Add(geometry);
                geometry.Freeze();

                var fillPath = new Path
                {
                    Data = progressPath,
                    Stretch = Stretch.Fill,
                    StrokeThickness = strokeThickness,
                    Opacity = 1,
                    IsHitTestVisible = false,
                    Stroke = annotationColor.ToBrush(),
                    StrokeLineJoin = PenLineJoin.Miter,
                    StrokeDashCap = PenLineCap.Flat,
                    StrokeStartLineCap = PenLineCap.Flat,
                    StrokeEndLineCap = PenLineCap.Flat,
                    StrokeMiterLimit = 20,
                    UseLayoutRounding = false,
                    SnapsToDevicePixels = false,
                    Name = annotation.GetUiNameForAnnotation(),
                    DataContext = annotation
                };

                // Data.Bounds excludes the stroke, so the element is moved up and left by half the
                // stroke width. With bounds left 100 and stroke 6, the element is placed at 97,
                // which keeps the outer half of the stroke from being cut off.
                var boundData = fillPath.Data.Bounds;
                var halfStrokeThickness = fillPath.StrokeThickness / 2;

                var boundDataLeftWithStrokeThickness = boundData.Left - halfStrokeThickness;
                var boundDataTopWithStrokeThickness = boundData.Top - halfStrokeThickness;

                Canvas.SetLeft(fillPath, boundDataLeftWithStrokeThickness);
                Canvas.SetTop(fillPath, boundDataTopWithStrokeThickness);

                // GetRenderBounds with a pen of the same thickness includes the stroke. The result
                // is stored doubled and truncated to int, so a left of 97.4 is stored as 194.
                var renderBounds = fillPath.Data.GetRenderBounds(
                    new Pen(Brushes.Black, fillPath.StrokeThickness));
                annotation.RenderBoundingBox = new Client.Entities.Annotations.Rectangle(
                    (int)(renderBounds.Left * 2),
                    (int)(renderBounds.Top * 2),
                    (int)(renderBounds.Right * 2),
                    (int)(renderBounds.Bottom * 2));

                return fillPath;
            }

            // Placeholder with the annotation's UI name, so lookups by name still find an element
            // even when nothing is drawn.
            return new Path()
            {
                Name = annotation.GetUiNameForAnnotation(),
                Visibility = Visibility.Collapsed,
                Width = 0,
                Height = 0
            };
        }

        /// <summary>
        /// Lazily yields one glyph TextBlock for each Point in the smart path, centred on that
        /// point. Because this is an iterator, nothing is parsed until the result is enumerated,
        /// and every enumeration parses the WKT again.
        /// </summary>
        private static IEnumerable<FrameworkElement> GenerateEstimateLinearDrops(SmartPathAnnotationViewModel annotation,
            double scale)
        {
            var smartPath = Wellknown
                .Parse(annotation.SmartPathGeometry.GeometryWkt)
                .Scale((decimal)annotation.DocumentSize.Width, (decimal)annotation.DocumentSize.Height);
            var lineColor = ColorTranslator.FromHtml(annotation.SmartPathGeometry.LineColor);

            if (smartPath is GeometryCollection gc)
            {
                foreach (var point in gc.Geometries.OfType<LannoDor.Core.Helpers.Geometries.Point>())
                {
                    // The glyph depends only on the annotation's symbol settings, so every drop
                    // gets the same character.
                    var uniCodeChar = TakeoffHelpers.GetGlyph(
                        annotation.SmartPathGeometry.SymbolTypeUnicode,
                        annotation.SmartPathGeometry.DrawingToolId);
                    var drop = point.ToWindowsPoint();
                    // With size id 4, the font size is half the custom count size. Otherwise it is
                    // the size-id font size times min(1.6 / scale, 4): scale 0.8 gives ×2, and
                    // scale 0.2 would give ×8 but is capped at ×4.
                    var textBlock = new TextBlock
                    {
                        Text = uniCodeChar,
                        Name = "Drop",
                        FontFamily = CountSymbolsFontFamily,
                        FontSize = annotation.SmartPathGeometry.SymbolTypeSizeId == 4
                                ? annotation.GetCountSymbolCustomSize() * .5f
                                : TakeoffHelpers.GetGlyphFontSize(
                                    annotation.SmartPathGeometry.SymbolTypeSizeId) *
                                Math.Min(1.6 / scale, 4),
                        Foreground = lineColor.ToBrush(),
                        LineStackingStrategy = LineStackingStrategy.BlockLineHeight,
                        TextAlignment = TextAlignment.Left,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        LineHeight = GetLineHeight(annotation),
                    };

                    // Measuring with unbounded space sets DesiredSize to the text's natural size
                    // before any layout pass. That size is needed to subtract half the width and
                    // height, so the glyph's centre lands on the drop point.
                    textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    Canvas.SetTop(textBlock, drop.Y - textBlock.DesiredSize.Height / 2);
                    Canvas.SetLeft(textBlock, drop.X - textBlock.DesiredSize.Width / 2);
                    yield return textBlock;
                }
            }
        }

        /// <summary>
        /// Builds the Path for general annotations. Measures, polyline-behaviour annotations and
        /// multi-measure links get their geometry from GeneratePoly, and everything else goes
        /// through GetGeometryFromType. A null geometry gives the collapsed placeholder.
        /// </summary>
        public static FrameworkElement GeneratePath(AnnotationViewModel annotation, double scale)
        {
            Geometry geometry = annotation.IsMeasure
                                || annotation.HasPolylineBehavior
                                || annotation.AnnotationType == AnnotationType.MultiMeasureLink
                    ? GeneratePoly(annotation)
                    : annotation.GetGeometryFromType();

            if (geometry == null)
                return new Path()
                {
                    Name = annotation.GetUiNameForAnnotation(),
                    Visibility = Visibility.Collapsed,
                    Width = 0,
                    Height = 0
                };

            // The geometry is frozen before it is assigned, so it becomes read-only.
            geometry.Freeze();

            bool isMarker = annotation.AnnotationType == AnnotationType.Marker;

            // A closed annotation gets 0.30 opacity even when it is a marker, which overrides the
            // 0.5 marker value.
            float opacity = isMarker ? 0.5f : 1f;
            opacity = annotation.IsClosed ? 0.30f : opacity;

            // Marker thickness uses the highlighter width over InitialScale, so it ignores the
            // current zoom. Other types divide their own thickness by the current scale.
            var thickness = isMarker
                ? HighlighterThickness / annotation.InitialScale
                : annotation.Thickness / scale;
            if (annotation.HasPolylineBehavior)
                // half of the thickness for polyline behavior;
                thickness /= 2;

            var fillPath = new Path()
            {
                Data = geometry,
                Stretch = Stretch.Fill,
                StrokeThickness = thickness,
                Opacity = opacity,
                IsHitTestVisible = true
            };

            // A non-measure uses its own colour and a count measure is red. Any other measure
            // takes its group's colour, or black when it has no group.
            var annotationColor = !annotation.IsMeasure
                ? annotation.Color
                : annotation.AnnotationType == AnnotationType.CountMeasure
                ? Client.Entities.Annotations.Color.Red
                : annotation.MeasureGroup?.Color ?? Client.Entities.Annotations.Color.Black;

            // Area measure opacity
            float fillOpacity = annotation.IsAreaMeasure ? 0.3f : 1f;

            fillPath.Stroke = annotationColor.ToBrush();
            // Only annotations flagged to fill with the stroke colour, and arrows, get a fill.
            // Area measures fill at 0.3 opacity; all others are transparent inside.
            fillPath.Fill = annotation.IsFilledWithStrokeColor || annotation.AnnotationType == AnnotationType.Arrow
                ? annotationColor.ToBrush(fillOpacity)
                : Brushes.Transparent;

            fillPath.StrokeLineJoin = PenLineJoin.Round;
            fillPath.StrokeDashCap = PenLineCap.Round;
            fillPath.StrokeStartLineCap = PenLineCap.Round;
            fillPath.StrokeEndLineCap = PenLineCap.Round;
            // ApplyLineStyle runs after the round cap and join settings, so any of those
            // properties it sets win over the values above.
            fillPath.ApplyLineStyle(annotation);
            fillPath.StrokeMiterLimit = 5;
            fillPath.UseLayoutRounding = false;
            fillPath.SnapsToDevicePixels = false;
            fillPath.Name = annotation.GetUiNameForAnnotation();
            fillPath.DataContext = annotation;

            RenderOptions.SetCachingHint(fillPath, CachingHint.Cache);

            // Anti-jitter annotations return without an explicit Width or Height, so their size
            // comes from layout and the Fill stretch alone.
            if (annotation.HasWPFAntiJitteringBehavior)
                return fillPath;

            // The bounding box is stored doubled, so it is halved here. MinWidth and MinHeight are
            // at least max(1, thickness), so a flat shape still gets room for its stroke: a 200×0
            // box becomes 100 wide and thickness-high.
            fillPath.Width = annotation.BoundingBox.Width / 2d;
            fillPath.Height = annotation.BoundingBox.Height / 2d;
            var maxThickness = Math.Max(1, thickness);
            fillPath.MinWidth = maxThickness;
            fillPath.MinHeight = maxThickness;

            return fillPath;
        }

        /// <summary>
        /// The cloud outline stroked at the annotation thickness over scale, with a 40% opacity
        /// fill of the same colour.
        /// </summary>
        private static Path GetHyperlinkPath(AnnotationViewModel annotation, double scale)
        {
            return new Path
            {
                Data = GenerateCloudPath(annotation),
                Fill = annotation.Color.ToBrush(0.4f),
                Stroke = annotation.Color.ToBrush(),
                Stretch = Stretch.Fill,
                StrokeThickness = annotation.Thickness / scale,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeDashCap = PenLineCap.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                StrokeMiterLimit = 5,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
        }

        /// <summary>
        /// Stacks the cloud path, an optional badge and centred text in a Grid sized to half of
        /// RenderBoundingBox. That box must already be set on the annotation before this is called.
        /// </summary>
        private static FrameworkElement GenerateHyperlink(AnnotationViewModel annotation, double scale)
        {
            var path = GetHyperlinkPath(annotation, scale);
            var grid = new Grid
            {
                Name = annotation.GetUiNameForAnnotation(),
                Width = annotation.RenderBoundingBox.Width / 2d,
                Height = annotation.RenderBoundingBox.Height / 2d,
            };

            grid.Children.Add(path);
            // Navigable links get the hyperlink badge and others get the warning badge. The badge
            // is skipped entirely when the chosen template is null.
            var badgeTemplate = annotation.CanNavigate
                ? IconBadgeHyperlinkTemplate
                : IconWarningBadgeTemplate;
            if (badgeTemplate != null)
            {
                var contentControl = new ContentControl
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(0),
                    ContentTemplate = badgeTemplate,
                    Height = 15 / scale,
                    Width = 15 / scale
                };
                SetBadgeRenderTransform(annotation, scale, contentControl);
                grid.Children.Add(contentControl);
            }

            string text = annotation.Text ?? string.Empty;
            SolidColorBrush foreground = Brushes.Black;
            // Text switches from black to white when the annotation colour calls for white text.
            if (annotation.Color.UseWhiteColor())
                foreground = Brushes.White;

            // Font size and wrap width are divided by InitialScale. The Viewbox then scales the
            // wrapped text to fit the cloud.
            var tb = new TextBlock
            {
                Text = text,
                Foreground = foreground,
                FontFamily = TextElementFontFamily,
                FontSize = HyperlinkCloudFontSize / annotation.InitialScale,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Width = annotation.RenderBoundingBox.Width / 2f / annotation.InitialScale,
                TextAlignment = TextAlignment.Center,
                TextWrapping = TextWrapping.Wrap
            };
            var viewBox = new Viewbox
            {
                Child = tb
            };

            grid.Children.Add(viewBox);

            return grid;
        }

        /// <summary>
        /// Counter-rotates the badge about its own centre by the document rotation. When the
        /// hyperlink is not in icon mode, it also adds a translation for 90, 180 and 270 degrees.
        /// Any other non-zero rotation gets the rotation only.
        /// </summary>
        private static void SetBadgeRenderTransform(AnnotationViewModel annotation, double scale, ContentControl badgeIcon)
        {
            var transform = new TransformGroup();

            if (annotation.DocumentRotation != 0)
            {
                var badgeIconWidth = badgeIcon.Width;
                // The offsets use half the link's render box. For a box 200 wide and a badge 15
                // wide, translateLeft is -100 + 15 = -85. The badge width is also used for the
                // vertical offset.
                var translateLeft = -(annotation.RenderBoundingBox.Width / 2d) + badgeIconWidth;
                var translateDown = (annotation.RenderBoundingBox.Height / 2d) - badgeIconWidth;

                transform.Children.Add(new RotateTransform(-annotation.DocumentRotation, badgeIconWidth * 0.5, badgeIconWidth * 0.5));

                if (annotation.HyperlinkInfo?.IconMode == false)
                {
                    // rotate transform also rotates XY tags -> https://learn.microsoft.com/en-us/dotnet/framework/wpf/graphics-multimedia/transformations-overview?redirectedfrom=MSDN#transform-order
                    // reverse rotation X-Y tag change
                    switch (annotation.DocumentRotation)
                    {
                        case 90:
                            transform.Children.Add(new TranslateTransform(translateLeft, 0));
                            break;
                        case 270:
                            transform.Children.Add(new TranslateTransform(0, translateDown));
                            break;
                        case 180:
                            transform.Children.Add(new TranslateTransform(translateLeft, translateDown));
                            break;
                    }
                }
            }

            badgeIcon.RenderTransform = transform;
        }

        /// <summary>
        /// Builds a 60/scale square Grid holding the photo icon, counter-rotated through
        /// LayoutTransform, plus a 10×10 corner badge. The badge Path starts empty and UpdatePhotos
        /// fills it in. UpdatePhotos receives the grid with the icon as the first child and the
        /// badge as the second.
        /// </summary>
        private static FrameworkElement GeneratePhotos(AnnotationViewModel annotation, double scale)
        {
            var photos = new Grid
            {
                Name = annotation.GetUiNameForAnnotation(),
                Width = 60 / scale,
                Height = 60 / scale
            };

            var contentControl = new ContentControl()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Content = IconPhotoAnnotationTemplate.LoadContent(),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                LayoutTransform = new RotateTransform(-annotation.DocumentRotation),
            };
            var badge = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Width = 10,
                Height = 10
            };
            var badgeIcon = new Path();

            photos.Children.Add(contentControl);
            photos.Children.Add(badge);
            badge.Child = badgeIcon;
            UpdatePhotos(photos, annotation, scale);

            return photos;
        }

        /// <summary>
        /// The element name is the annotation type in general format, an underscore, and the Id in
        /// N format. Every builder here uses it, so the same name identifies the element whatever
        /// shape it takes.
        /// </summary>
        public static string GetUiNameForAnnotation(this AnnotationViewModel annotation)
        {
            return $"{annotation.AnnotationType:G}_{annotation.Id:N}";
        }

        /// <summary>
        /// Pencil or polyline behaviour takes precedence over the annotation type. Types not listed
        /// in the switch return null, which GeneratePath turns into the collapsed placeholder.
        /// </summary>
        private static Geometry GetGeometryFromType(this AnnotationViewModel annotation)
        {
            if (annotation is { HasPolylineBehavior: true }
                or { HasPencilBehavior: true })
                return GeneratePencil(annotation);

            switch (annotation.AnnotationType)
            {
                case AnnotationType.Cloud:
                    return GenerateCloudPath(annotation);
                case AnnotationType.Square:
                    return GenerateSquare();
                case AnnotationType.Circle:
                    return GenerateCircle();
                case AnnotationType.Cross:
                    // Square, circle and cross are fixed 24-unit shapes. Stretch.Fill in
                    // GeneratePath scales them to the element's size.
                    return Geometry.Parse($"M1.04274,1 L23.69715,23.69715 M1,23.69715 L23.69715,1.04274");
                case AnnotationType.Checkmark:
                    return GenerateCheckmark(annotation);
                case AnnotationType.Polyline:
                    return GenerateLine(annotation);
                case AnnotationType.Arrow:
                    return GenerateArrowGeometry(annotation);
                case AnnotationType.AutoCount:
                    return GenerateCircle();
            }
            return null;
        }

        private static Geometry GenerateCircle()
        {
            // A circle of radius 12 centred on (12,12), drawn as four cubic Bézier quarter arcs.
            return Geometry.Parse($"M 12 24 C 18.62742 24 24 18.62742 24 12 24 5.372583 18.62742 0 12 0 5.372583 0 0 5.372583 0 12 0 18.62742 5.372583 24 12 24 Z");
        }
        private static Geometry GenerateSquare()
        {
            return Geometry.Parse(@"M 0 0 H 24 V 24 H 0 Z");
        }

        /// <summary>
        /// Turns the seven callout outline points into a single closed, filled figure: the first
        /// point starts it and each remaining point adds a line.
        /// </summary>
        private static PathGeometry GetAnnotationPathForEstimateCallout(Client.Entities.Annotations.Point[] diagonalPoints)
        {
            var calloutShape = GetCalloutShapePoints(diagonalPoints);

            var colloutPath = new PathFigure {
                StartPoint = calloutShape[0].ToWindowsPoint(),
                IsFilled = true,
                IsClosed = true
            };

            for (var i = 1; i < calloutShape.Length; i++)
                colloutPath.Segments.Add(new LineSegment(calloutShape[i].ToWindowsPoint(), true));

            return new PathGeometry()
            {
                Figures = { colloutPath }
            };
        }

        /// <summary>
        /// Expects [0] as the top-left corner and [1] as the bottom-right. The box takes the top
        /// two thirds, and a tail runs to the bottom-left corner. With left 0, right 100, top 0 and
        /// bottom 90: centerLeft is 40, centerRight 60 and centerY 60. The points are then (0,0),
        /// (100,0), (100,60), (60,60), (0,90), (40,60) and (0,60).
        /// </summary>
        private static Client.Entities.Annotations.Point[] GetCalloutShapePoints(Client.Entities.Annotations.Point[] diagonalPoints)
        {
            var left = diagonalPoints[0].X;
            var top = diagonalPoints[0].Y;
            var right = diagonalPoints[1].X;
            var bottom = diagonalPoints[1].Y;

            var centerLeft = left + (right - left) * 2.0 / 5.0;
            var centerRight = left + (right - left) * 3.0 / 5.0;
            var centerY = top + (bottom - top) * 2.0 / 3.0;

            var callOutShapePoints = new[]
            {
                new Client.Entities.Annotations.Point(left, top),
                new Client.Entities.Annotations.Point(right, top),
                new Client.Entities.Annotations.Point((double)right, centerY),
                new Client.Entities.Annotations.Point(centerRight, centerY),

                new Client.Entities.Annotations.Point(left, bottom),
                new Client.Entities.Annotations.Point(centerLeft, centerY),
                new Client.Entities.Annotations.Point((double)left, centerY)
            };
            return callOutShapePoints;
        }

        /// <summary>
        /// Reads SmartPathAnnotation's WKT and returns the points of its line only when the
        /// geometry is a Polyline with exactly one segment and that segment is a Line. Otherwise it
        /// returns null, which callers must check before indexing.
        /// </summary>
        private static Client.Entities.Annotations.Point[] GetDiagonalPointsFromWkt(SmartPathAnnotationViewModel annotation)
        {
            var smartPath = Wellknown.Parse(annotation.SmartPathAnnotation.GeometryWkt)
                .Scale((decimal)annotation.DocumentSize.Width, (decimal)annotation.DocumentSize.Height);
            if(smartPath is Polyline polyline && polyline.Segments.Count == 1)
            {
                if(polyline.Segments[0] is LannoDor.Core.Helpers.Geometries.Line line)
                {
                    return line.Points.Select(p => new Client.Entities.Annotations.Point((double)p.X, (double)p.Y)).ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// Gives the text area relative to the callout's own origin: the full width by the upper
        /// two thirds of the height, inset by half the padding on each side and clamped at zero.
        /// For 100×90 with padding 10, the area is 90×50 at (5,5). When the first point lies below
        /// the second, Y moves down a third of the height, to 35.
        /// </summary>
        private static RectangleF GetTextBoundsForEstimateCallout(Client.Entities.Annotations.Point[] diagonalPoints, float padding)
        {
            var p1 = diagonalPoints[0].ToWindowsPoint();
            var p2 = diagonalPoints[1].ToWindowsPoint();

            var halfPadding = padding / 2;

            float width = (float)Math.Abs(p1.X - p2.X);
            float height = (float)Math.Abs(p1.Y - p2.Y);
            float x = 0f;
            float y = 0f;
            if (p1.Y > p2.Y)
                y += height / 3f;

            float textWidth = Math.Max(width - 2 * halfPadding, 0);
            float textHeight = Math.Max(height * 2 / 3 - 2 * halfPadding, 0);

            return new RectangleF()
            {
                X = x + halfPadding,
                Y = y + halfPadding,
                Width = textWidth,
                Height = textHeight
            };
        }

        /// <summary>
        /// Builds a Grid holding a ContentControl that renders the issue template, with the
        /// annotation as its content so the template can bind to it. The control is counter-rotated
        /// against the document rotation, and its size is left for UpdateIssue to set.
        /// </summary>
        private static FrameworkElement GenerateIssue(AnnotationViewModel annotation, double scale)
        {
            var issue = new Grid
            {
                Name = annotation.GetUiNameForAnnotation(),
            };
            _ = IconBadgeIssueTemplate;

            var badgeIcon = new ContentControl()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0),
                Content = annotation,
                ContentTemplate = IconBadgeIssueTemplate,
            };

            if (annotation.DocumentRotation != 0)
                badgeIcon.LayoutTransform = new RotateTransform(-annotation.DocumentRotation);

            issue.Children.Add(badgeIcon);
            return issue;
        }

        /// <summary>
        /// Expects a grid built by GenerateIssue and sizes its first ContentControl. The icon is
        /// 30/scale, or 0 when the bounding box size is empty. RenderBoundingBox is set at
        /// TopLeftPoint with double that size: scale 2 gives 15×15 on screen and 30×30 stored. The
        /// grid is placed on the canvas only after the box is updated.
        /// </summary>
        public static void UpdateIssue(this Grid grid, AnnotationViewModel annotation, double scale)
        {
            var contentControl = grid.Children
                                     .OfType<ContentControl>()
                                     .FirstOrDefault();
            var width = annotation.BoundingBox.Size.IsEmpty ? 0 : 30;

            contentControl.Height = width / scale;
            contentControl.Width = width / scale;
            contentControl.HorizontalAlignment = HorizontalAlignment.Center;
            contentControl.VerticalAlignment = VerticalAlignment.Center;

            var rect = Client.Entities.Annotations.Rectangle.FromPointAndSize(
                annotation.TopLeftPoint,
                new Client.Entities.Annotations.Size(
                    (float)contentControl.Width * 2,
                    (float)contentControl.Height * 2));

            annotation.RenderBoundingBox = rect;

            grid.PlaceElementInCanvas(annotation);

        }

        /// <summary>
        /// Wraps the segments in a single-figure PathGeometry with the given fill rule. The figure
        /// takes the collection itself as its Segments.
        /// </summary>
        public static Geometry ToSimplePathGeometry(this PathSegmentCollection segments,
                                                    Point startPoint,
                                                    bool isClosed = false,
                                                    FillRule fillRule = FillRule.Nonzero)
        {
            var path = segments.ToPathFigure(startPoint, isClosed);
            return new PathGeometry(new[] { path }) { FillRule = fillRule };
        }

        public static PathFigure ToPathFigure(this PathSegmentCollection segments,
                                              Point startPoint,
                                              bool isClosed = false)
        {
            return new PathFigure
            {
                StartPoint = startPoint,
                IsClosed = isClosed,
                Segments = segments
            };
        }

        /// <summary>
        /// The sum of the coordinates is cast to float before halving, so the result has single
        /// precision. For example, (1,2) and (3,6) give (2,4).
        /// </summary>
        public static Point MidPoint(this Point p1, Point p2)
        {
            return new Point((float)(p1.X + p2.X) / 2, (float)(p1.Y + p2.Y) / 2);
        }

        /// <summary>
        /// Subtracts relativePoint from transformationPoint, giving its offset from relativePoint:
        /// (10,5) relative to (4,1) gives (6,4).
        /// </summary>
        public static Point AsRelativeTo(this Point transformationPoint, Point relativePoint)
        {
            return new Point(transformationPoint.X - relativePoint.X, transformationPoint.Y - relativePoint.Y);
        }
    }
}
