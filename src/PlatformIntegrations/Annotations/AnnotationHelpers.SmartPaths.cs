/*
 * Builds and updates the WPF elements that draw smart-path annotations: freehand and highlighter
 * strokes, arrows with a text box, resizable text boxes, note-marker glyphs, scalloped cloud
 * outlines and image stamps. Every stroke width taken from the annotation's thickness helpers is
 * halved before use, and highlighters draw at 0.45 opacity. Generators that have nothing to draw
 * return a collapsed, zero-size placeholder that still carries the annotation's UI name. Paths are
 * positioned by PlaceSmartPathPathInCanvas only after their StrokeThickness is set, because the
 * offset it applies is derived from that thickness.
 */
using Microsoft.Xaml.Behaviors;
using MvvmCross;
using MvvmCross.Base;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Client.Extensions;
using LannoDor.Core.Extensions;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Behaviors;
using LannoDor.Extensions;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LannoDor.Core.ViewModels.Editor;
using LannoDor.Core.Helpers.Geometries;
using LannoDor.Core.Models.SmartPath;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Linq;
using MvvmCross.Logging;
using System.Reactive.Linq;
using LannoDor.Client.Entities.SmartPath;
using MvvmCross.Plugin.Messenger;
using System.Windows.Controls.Primitives;
using RenderSize = System.Windows.Size;
using Path = System.Windows.Shapes.Path;
using Rectangle = System.Windows.Shapes.Rectangle;
using Point = System.Windows.Point;
using Line = LannoDor.Client.Entities.Annotations.Line;
using DirectShowLib;
using LannoDor.Logging;
using LannoDor.Core.Services;
using System.Windows.Media.Effects;
using System.Windows.Interop;

namespace LannoDor.PlatformIntegrations.Annotations;

public static partial class AnnotationHelpers
{
    /// <summary>
    /// Restyles an existing path for arrow, freehand or highlighter annotations and returns true;
    /// for any other type it leaves the path untouched and returns false, so the caller can handle
    /// that type another way.
    /// </summary>
    private static bool UpdateSmartPath3Stroke(Path path, SmartPathAnnotationViewModel annotation, double scale, SmartPathAnnotationType annotationType, string lineColorData)
    {
        if (annotationType is not (SmartPathAnnotationType.SmartDraw_Arrow
            or SmartPathAnnotationType.SmartDraw_Freehand
            or SmartPathAnnotationType.SmartDraw_HighlighterFreehand))
            return false;

        var lineColor = System.Drawing.ColorTranslator.FromHtml(lineColorData);
        var isHighlighter = annotationType == SmartPathAnnotationType.SmartDraw_HighlighterFreehand;

        // Freehand and highlighter strokes use the freehand thickness, which does not depend on
        // zoom; arrows use the scale-dependent arrow thickness. Both are halved, so a helper value
        // of 4 gives a 2-unit stroke.
        path.StrokeThickness = (annotationType is SmartPathAnnotationType.SmartDraw_Freehand or SmartPathAnnotationType.SmartDraw_HighlighterFreehand
            ? annotation.GetFreehandStrokeThickness()
            : annotation.GetArrowStrokeThickness(scale)) * 0.5;
        path.Stroke = lineColor.ToBrush(isHighlighter ? 0.45f : 1);
        path.UseLayoutRounding = false;
        path.SnapsToDevicePixels = false;
        // Runs after the thickness is assigned, because placement shifts the path by half of
        // StrokeThickness.
        PlaceSmartPathPathInCanvas(path);

        return true;
    }

    /// <summary>
    /// Only box and filled-box annotations are updated; other types return with nothing changed.
    /// Only direct children of the canvas are visited, and rectangles without a Stroke (fill only)
    /// are left alone.
    /// </summary>
    internal static void UpdateSmartPath3Canvas(this Canvas canvas, SmartPathAnnotationViewModel annotation, double scale)
    {
        if (annotation.SmartPathAnnotation?.SmartPathAnnotationType is not (
            SmartPathAnnotationType.SmartDraw_Box or SmartPathAnnotationType.SmartDraw_BoxFill))
            return;

        var thickness = annotation.GetArrowStrokeThickness(scale) * 0.5;

        foreach (var child in canvas.Children)
        {
            switch (child)
            {
                case Rectangle { Stroke: not null } rect:
                    rect.StrokeThickness = thickness;
                    break;
                case Path path:
                    path.StrokeThickness = thickness;
                    break;
            }
        }
    }
    /// <summary>
    /// All figures from every stroke are merged into one geometry. A null or empty Strokes
    /// collection yields no figures, and a collapsed placeholder is returned instead of an empty
    /// path.
    /// </summary>
    private static FrameworkElement GenerateEstimateFreehand(SmartPathAnnotationViewModel annotation, double scale, bool isHighlighter)
    {
        var figures = annotation.Strokes?
            .SelectMany(stroke => GenerateFiguresForStroke(stroke, false, false))
            .ToList()
            ?? new List<PathFigure>();

        if (figures.Count == 0)
            return CollapsedPlaceholder(annotation);

        // EvenOdd means areas covered by an even number of overlapping figures are treated as
        // outside when filling. The geometry is frozen, which makes it read-only.
        var geometry = new PathGeometry(figures) { FillRule = FillRule.EvenOdd };
        geometry.Freeze();

        var lineColor = System.Drawing.ColorTranslator.FromHtml(annotation.SmartPathAnnotation.LineColor);
        var path = new Path
        {
            Data = geometry,
            Stretch = Stretch.Fill,
            StrokeThickness = annotation.GetFreehandStrokeThickness() * 0.5,
            Stroke = lineColor.ToBrush(isHighlighter ? 0.45f : 1),
            StrokeLineJoin = PenLineJoin.Round,
            StrokeStartLineCap = PenLineCap.Round,
            StrokeEndLineCap = PenLineCap.Round,
            StrokeDashCap = PenLineCap.Round,
            IsHitTestVisible = false,
            UseLayoutRounding = false,
            SnapsToDevicePixels = false,
            Name = GetUiNameForAnnotation(annotation),
            DataContext = annotation,
            MinWidth = 1,
            MinHeight = 1,
        };
        RenderOptions.SetCachingHint(path, CachingHint.Cache);
        // StrokeThickness is already set in the initializer above, so the half-thickness offset
        // used for placement is correct here.
        PlaceSmartPathPathInCanvas(path);

        return path;
    }

    /// <summary>
    /// Draws the arrow and, when the annotation's WKT contains a polygon, a bordered text box with
    /// its text over it. With no usable box the bare arrow is returned with its own name intact.
    /// </summary>
    private static FrameworkElement GenerateEstimateArrowTextBox(SmartPathAnnotationViewModel annotation, double scale)
    {
        var arrow = GenerateEstimateArrow(annotation, scale);
        var textBoxBounds = GetArrowTextBoxBounds(annotation);
        if (textBoxBounds.IsEmpty)
            return arrow;

        var smartPath = annotation.SmartPathAnnotation;
        var thickness = annotation.GetArrowStrokeThickness(scale) * 0.5;
        var textBox = new Rectangle
        {
            Width = textBoxBounds.Width,
            Height = textBoxBounds.Height,
            Fill = ToFillBrush(smartPath.FillColor),
            Stroke = System.Drawing.ColorTranslator.FromHtml(smartPath.LineColor).ToBrush(),
            StrokeThickness = thickness,
            IsHitTestVisible = false
        };
        Canvas.SetLeft(textBox, textBoxBounds.Left);
        Canvas.SetTop(textBox, textBoxBounds.Top);

        var textLines = GenerateTextBoxLines(annotation, textBoxBounds);
        var canvas = new Canvas
        {
            Name = GetUiNameForAnnotation(annotation),
            DataContext = annotation,
            IsHitTestVisible = false
        };
        // The arrow's name is cleared so that only the wrapping canvas carries the annotation's UI
        // name.
        arrow.Name = string.Empty;
        canvas.Children.Add(arrow);
        canvas.Children.Add(textBox);
        // GenerateTextBoxLines returns null when there is no text or every line is blank, so
        // nothing is added in that case.
        if (textLines != null)
            canvas.Children.Add(textLines);
        return canvas;
    }

    /// <summary>
    /// The box is drawn at the origin at half the bounds size, so bounds of 200×100 give a 100×50
    /// rectangle. Position comes from the annotation's local render matrix and
    /// PlaceElementInCanvas, not from Canvas offsets.
    /// </summary>
    internal static FrameworkElement GenerateDynamicTextBox(SmartPathAnnotationViewModel annotation, double scale, Rect bounds)
    {
        var smartPath = annotation.SmartPathAnnotation;
        var textBoxBounds = new Rect(0, 0, bounds.Width / 2, bounds.Height / 2);
        var rectangle = new Rectangle
        {
            Width = textBoxBounds.Width,
            Height = textBoxBounds.Height,
            Fill = ToFillBrush(smartPath.FillColor),
            IsHitTestVisible = false
        };
        // A border is drawn only when the annotation has a positive line width; otherwise the box
        // is fill only.
        if (smartPath.LineWidth > 0)
        {
            rectangle.Stroke = System.Drawing.ColorTranslator.FromHtml(smartPath.LineColor).ToBrush();
            rectangle.StrokeThickness = annotation.GetArrowStrokeThickness(scale) * 0.5;
        }

        var container = new Canvas
        {
            Name = GetUiNameForAnnotation(annotation),
            DataContext = annotation,
            IsHitTestVisible = false
        };
        Canvas.SetLeft(rectangle, 0);
        Canvas.SetTop(rectangle, 0);
        container.Children.Add(rectangle);

        var textLines = GenerateTextBoxLines(annotation, textBoxBounds);
        if (textLines != null)
            container.Children.Add(textLines);

        container.RenderTransform = annotation.LocalRenderMatrix.ToTransform();
        PlaceElementInCanvas(container, annotation);
        return container;
    }

    /// <summary>
    /// A null or empty color, or the literal "trans", gives a transparent brush; any other value is
    /// parsed as an HTML color.
    /// </summary>
    private static Brush ToFillBrush(string fillColor, double opacity = 1)
    {
        if (string.IsNullOrEmpty(fillColor) || fillColor == "trans")
            return Brushes.Transparent;
        return System.Drawing.ColorTranslator.FromHtml(fillColor).ToBrush(opacity);
    }

    private static FrameworkElement GenerateTextBoxLines(SmartPathAnnotationViewModel annotation, Rect box)
    {
        var text = annotation.SmartPathAnnotation.Text;
        if (string.IsNullOrEmpty(text) || box.Height <= 0)
            return null;

        // Lines are split on '\n' only. The font size comes from SmartPathTextBoxLayout, which is
        // given the box height, the line count and half of the authored font size.
        var lines = text.Split('\n');
        var modelFontSize = annotation.AuthoredFontSizeInModelUnits * 0.5;
        var layout = SmartPathTextBoxLayout.For(box.Height, lines.Length, modelFontSize);
        var fontSize = layout.FontSize;

        var brush = System.Drawing.ColorTranslator.FromHtml(annotation.SmartPathAnnotation.TextColor).ToBrush();
        var container = new Canvas
        {
            IsHitTestVisible = false
        };

        for (var i = 0; i < lines.Length; i++)
        {
            // Blank lines produce no TextBlock but still use up their row, because the top offset
            // below is computed from the index i.
            if (string.IsNullOrEmpty(lines[i]))
                continue;

            var textBlock = new TextBlock
            {
                Text = lines[i],
                FontFamily = SmartPathTextFontFamily,
                FontSize = fontSize,
                Foreground = brush,
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight,
                LineHeight = fontSize,
                TextAlignment = TextAlignment.Left
            };
            Canvas.SetLeft(textBlock, box.Left + layout.HorizontalInset);
            // Rows are stacked one font size apart, matching LineHeight. With fontSize 10 and a
            // vertical inset of 2, the third line (i = 2) sits at box.Top + 22.
            Canvas.SetTop(textBlock, box.Top + layout.VerticalInset + i * fontSize);
            container.Children.Add(textBlock);
        }

        return container.Children.Count == 0 ? null : container;
    }

    /// <summary>
    /// The WKT is scaled to document size and must parse to a GeometryCollection. Its first polygon
    /// is taken as the text box, and the axis-aligned bounds of that polygon's exterior ring are
    /// returned. Any failure gives Rect.Empty, which callers test with IsEmpty.
    /// </summary>
    private static Rect GetArrowTextBoxBounds(SmartPathAnnotationViewModel annotation)
    {
        var geometryCollection = Wellknown
            .Parse(annotation.SmartPathAnnotation.GeometryWkt)
            .Scale((decimal)annotation.DocumentSize.Width, (decimal)annotation.DocumentSize.Height) as LannoDor.Core.Helpers.Geometries.GeometryCollection;
        if (geometryCollection == null)
            return Rect.Empty;

        var box = geometryCollection.Geometries.OfType<LannoDor.Core.Helpers.Geometries.Polygon>().FirstOrDefault();
        if (box == null)
            return Rect.Empty;

        var corners = box.ExteriorRing
            .SelectMany(ring => ring.GetPoints())
            .Select(point => ToWindowsPoint(point))
            .ToList();
        if (corners.Count == 0)
            return Rect.Empty;

        var left = corners.Min(corner => corner.X);
        var top = corners.Min(corner => corner.Y);
        // Corners (10,20), (50,20), (50,60) and (10,60) give Rect(10, 20, 40, 40).
        return new Rect(left, top, corners.Max(corner => corner.X) - left, corners.Max(corner => corner.Y) - top);
    }

    private static FrameworkElement GenerateEstimateNoteMarker(SmartPathAnnotationViewModel annotation, double scale)
    {
        var smartPath = annotation.SmartPathAnnotation;
        // Types with no marker metrics fall back to the collapsed placeholder.
        if (SmartPathNoteMarker.MetricsFor(smartPath.SmartPathAnnotationType) is not { } metrics)
            return CollapsedPlaceholder(annotation);

        var center = annotation.BoundingBox.Center();
        // The marker size is derived from the document width and resolution and then converted to
        // model units. The drawn canvas uses half of that size, and a size that is zero or
        // negative collapses the marker.
        var (markerWidth, markerHeight) = SmartPathNoteMarker.Size(metrics, smartPath.DocumentWidth, smartPath.DocumentXRes);
        var glyphWidth = annotation.ToModelUnits(markerWidth);
        var glyphHeight = annotation.ToModelUnits(markerHeight);
        var glyphHalfWidth = glyphWidth * 0.5;
        var glyphHalfHeight = glyphHeight * 0.5;
        if (glyphHalfWidth <= 0 || glyphHalfHeight <= 0)
            return CollapsedPlaceholder(annotation);

        var fillHex = SmartPathNoteMarker.ResolveColor(metrics, smartPath.FillColor);
        // Converts viewbox units to drawn units. It is used only to scale the outline's stroke
        // width to match the glyph.
        var glyphScale = glyphHalfWidth / metrics.ViewBoxWidth;
        var outline = System.Drawing.ColorTranslator.FromHtml("#333333").ToBrush();
        var fill = System.Drawing.ColorTranslator.FromHtml(fillHex).ToBrush();

        var root = new Canvas
        {
            Name = GetUiNameForAnnotation(annotation),
            DataContext = annotation,
            Width = glyphHalfWidth,
            Height = glyphHalfHeight,
            IsHitTestVisible = false
        };

        foreach (var part in SmartPathNoteMarker.Glyph(smartPath.SmartPathAnnotationType))
        {
            // Glyph parts marked White are always filled white; every other part uses the fill
            // color resolved from the metrics and the annotation.
            Brush markerFill = part.Fill == SmartPathNoteMarker.GlyphFill.White ? Brushes.White : fill;
            root.Children.Add(GlyphPath(part.Points, metrics, glyphHalfWidth, glyphHalfHeight, markerFill, outline, glyphScale));
        }

        var centerPoint = center.ToWindowsPoint();
        // The canvas is glyphHalfWidth wide, so subtracting half of that centers it on the
        // bounding-box center. For example, a glyph 40 units wide gives a 20-wide canvas whose
        // left edge is at center.X − 10.
        Canvas.SetLeft(root, centerPoint.X - glyphHalfWidth / 2);
        Canvas.SetTop(root, centerPoint.Y - glyphHalfHeight / 2);
        // The count bounding box is updated with the full, unhalved glyph size.
        annotation.UpdateCountBoundingBoxWithSize(center, (float)glyphWidth, (float)glyphHeight);
        return root;
    }

    /// <summary>
    /// Scales the glyph polygon into a width × height area at the origin and builds a closed,
    /// filled outline. The first point is the figure start and each later point is a straight line,
    /// so at least one point is required.
    /// </summary>
    private static Path GlyphPath(
        IReadOnlyList<(double X, double Y)> glyphPoints,
        SmartPathNoteMarker.Metrics metrics,
        double width,
        double height,
        Brush fill,
        Brush stroke,
        double glyphScale)
    {
        var segments = new PathSegmentCollection();
        var scaled = glyphPoints
            .Select(glyphPoint =>
            {
                var (x, y) = SmartPathNoteMarker.ScalePoint(metrics, glyphPoint, 0, 0, width, height);
                return new Point(x, y);
            })
            .ToArray();

        // The first point is skipped here because it is passed to ToSimplePathGeometry below as
        // the figure's start point.
        foreach (var point in scaled.Skip(1))
            AddLine(segments, point);

        var geometry = ToSimplePathGeometry(segments, scaled[0], true, FillRule.Nonzero);
        geometry.Freeze();
        return new Path
        {
            Data = geometry,
            Fill = fill,
            Stroke = stroke,
            StrokeThickness = metrics.StrokeWidth * glyphScale,
            IsHitTestVisible = false,
            UseLayoutRounding = false,
            SnapsToDevicePixels = false
        };
    }

    /// <summary>
    /// Shrinks the scallop radius by the geometric mean of the ring's width and height ratios
    /// (ring size over ring size plus two radii).
    /// </summary>
    private static double CompensateForCloudFillBulge(double radius, double ringWidth, double ringHeight)
    {
        // A degenerate ring (zero or negative width or height) keeps the radius unchanged.
        // Example: radius 10 on an 80×30 ring gives factors 0.8 and 0.6, sqrt(0.48) ≈ 0.693, so
        // the radius becomes about 6.93.
        if (ringWidth <= 0 || ringHeight <= 0)
            return radius;

        var widthScale = ringWidth / (ringWidth + 2 * radius);
        var heightScale = ringHeight / (ringHeight + 2 * radius);
        return radius * Math.Sqrt(widthScale * heightScale);
    }

    private static System.Windows.Media.Geometry GenerateScallopedCloudPath(SmartPathAnnotationViewModel annotation, double scale)
    {
        // A ring needs at least three vertices. The scallop radius is divided by 0.5, which
        // doubles the helper's value before it is compensated for the ring's size.
        var vertices = GetCloudRingVertices(annotation.GetLines().ToList());
        if (vertices.Count < 3)
            return null;

        var scallopRadius = annotation.GetCloudScallopRadius(scale) / 0.5;
        var ringWidth = vertices.Max(v => v.X) - vertices.Min(v => v.X);
        var ringHeight = vertices.Max(v => v.Y) - vertices.Min(v => v.Y);
        scallopRadius = CompensateForCloudFillBulge(scallopRadius, ringWidth, ringHeight);

        var scallops = SmartPathCloudScallops.PolygonCloudArcs(vertices, scallopRadius);
        if (scallops.Count == 0)
            return null;

        var segments = new PathSegmentCollection();
        var start = ScallopPoint(scallops[0], scallops[0].StartAngle);

        // Each scallop adds a straight line to its start point, which joins it to the previous
        // scallop's end, and then an arc to its end point.
        foreach (var scallop in scallops)
        {
            AddLine(segments, ScallopPoint(scallop, scallop.StartAngle));
            var sweep = NormalizeAngle(scallop.EndAngle - scallop.StartAngle);
            var apexAngle = Math.Atan2(scallop.ApexY - scallop.Cy, scallop.ApexX - scallop.Cx);
            // Angles grow clockwise on screen because y points down. If the apex lies within the
            // forward sweep from the start, the arc goes clockwise; otherwise it takes the other
            // way round with the complementary sweep. For example, with start 0 and end π/2, an
            // apex at π/4 gives a clockwise arc of π/2, while an apex at π gives a
            // counterclockwise arc of 3π/2, which sets the large-arc flag.
            var sweepClockwise = NormalizeAngle(apexAngle - scallop.StartAngle) <= sweep + 1e-9;
            if (!sweepClockwise)
                sweep = Math.PI * 2 - sweep;

            segments.Add(new ArcSegment(
                ScallopPoint(scallop, scallop.EndAngle),
                new RenderSize(scallop.Radius, scallop.Radius),
                0,
                sweep > Math.PI,
                sweepClockwise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                true));
        }

        return ToSimplePathGeometry(segments, start, true, FillRule.Nonzero);
    }

    private static Point ScallopPoint(CloudScallop scallop, double angle) =>
        new(
            scallop.Cx + scallop.Radius * Math.Cos(angle),
            scallop.Cy + scallop.Radius * Math.Sin(angle));

    /// <summary>
    /// The first line's start is followed by every line's end. Four lines forming a closed square
    /// give five points, and the repeated final point is dropped, leaving four vertices.
    /// </summary>
    private static List<(double X, double Y)> GetCloudRingVertices(List<Line> lines)
    {
        if (lines.Count == 0)
            return new List<(double X, double Y)>();

        var points = new List<LannoDor.Client.Entities.Annotations.Point> { lines[0].Start };
        points.AddRange(lines.Select(line => line.End));

        var vertices = points
            .Select(vertex => ((double)vertex.X, (double)vertex.Y))
            .ToList();

        // Treat the ring as an open polygon.
        if (vertices.Count > 1)
        {
            var first = vertices[0];
            var last = vertices[vertices.Count - 1];
            if (first.Item1 == last.Item1 && first.Item2 == last.Item2)
                vertices.RemoveAt(vertices.Count - 1);
        }

        return vertices;
    }

    /// <summary>
    /// Maps any angle into [0, 2π). C# % keeps the dividend's sign, so −π/2 first becomes −π/2 and
    /// is then shifted to 3π/2.
    /// </summary>
    private static double NormalizeAngle(double angle)
    {
        var full = Math.PI * 2;
        var normalized = angle % full;
        return normalized < 0 ? normalized + full : normalized;
    }

    /// <summary>
    /// Keeps the annotation's UI name so that lookups by name still find an element even when
    /// nothing is drawn.
    /// </summary>
    private static Path CollapsedPlaceholder(SmartPathAnnotationViewModel annotation)
    {
        return new Path
        {
            Name = GetUiNameForAnnotation(annotation),
            Visibility = Visibility.Collapsed,
            Width = 0,
            Height = 0
        };
    }

    /// <summary>
    /// Positions the path at its data bounds, offset by half the stroke thickness.
    /// </summary>
    private static void PlaceSmartPathPathInCanvas(Path path)
    {
        // A path without Data keeps its current Canvas position.
        if (path.Data == null)
            return;

        var dataBounds = path.Data.Bounds;
        var offset = path.StrokeThickness / 2;
        Canvas.SetLeft(path, dataBounds.Left - offset);
        Canvas.SetTop(path, dataBounds.Top - offset);
    }

    /// <summary>
    /// The grid is counter-rotated by the document rotation. Because this is a LayoutTransform, it
    /// also affects the grid's measured size.
    /// </summary>
    private static FrameworkElement GenerateStamp(AnnotationViewModel annotation, double scale)
    {
        Grid grid = new() { Name = GetUiNameForAnnotation(annotation) };
        Image image = new()
        {
            Stretch = Stretch.Uniform
        };

        if (annotation.DocumentRotation != 0)
        {
            grid.LayoutTransform = new RotateTransform(-annotation.DocumentRotation);
        }

        MvxImageCacheBehavior mvxImageCacheBehavior = new();
        if (annotation.Stamp.TransparentBackground)
        {
            // When the stamp has a transparent background, white pixels of the loaded image are
            // made transparent. This override is set synchronously, before the URL is fetched, so
            // it is in place before ImageUrl is assigned.
            mvxImageCacheBehavior.OverrideImageSource = source => source.ToTransparent(Colors.White);
        }

        Interaction.GetBehaviors(image)
            .Add(mvxImageCacheBehavior);

        // The stamp URL is fetched on the thread pool. The continuation runs only if the fetch
        // completed successfully, so a faulted or cancelled fetch leaves the image empty. The URL
        // is assigned on the main thread because the behavior is attached to a UI element.
        Task.Run(async () => await annotation.GetStampUrl()).ContinueWith(task =>
        {
            Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>()
                .ExecuteOnMainThreadAsync(() =>
                {
                    mvxImageCacheBehavior.ImageUrl = task.Result;
                });
        }, TaskContinuationOptions.OnlyOnRanToCompletion).FireAndForget();

        grid.Children.Add(image);
        return grid;
    }

}
