/*
 * Builds WPF geometries for annotation view models and positions annotation elements on a Canvas.
 * Stroke points are converted to Windows points and assembled into segments, then figures, then a
 * PathGeometry. Pencil strokes become chains of quadratic Bézier curves through point midpoints,
 * and polylines, cloud outlines, lines, checkmarks and block arrows each have their own builder.
 * Measurement arrowheads are tagged with an attached property so they can later be split from the
 * rest of a geometry. Several methods write results back into the view model: text bounding boxes,
 * render bounds and accessory orientation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Models;
using LannoDor.Core.Utilities;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Core.ViewModels.Editor;
using LannoDor.Extensions;
using LannoDor.Logging;
using Line = LannoDor.Client.Entities.Annotations.Line;
using Point = LannoDor.Client.Entities.Annotations.Point;
using WinPoint = System.Windows.Point;
using Size = System.Windows.Size;

namespace LannoDor.PlatformIntegrations.Annotations;

public static partial class AnnotationHelpers
{
    /// <summary>
    /// Appends a stroked, smooth-joined arc that always sweeps clockwise and returns the same
    /// collection so calls can be chained.
    /// </summary>
    public static PathSegmentCollection AddArc(this PathSegmentCollection collection, WinPoint endPoint, Size size, double angle, bool isLargeArc = false)
    {
        var arc = new ArcSegment
        {
            Point = endPoint,
            IsStroked = true,
            RotationAngle = angle,
            Size = size,
            SweepDirection = SweepDirection.Clockwise,
            IsSmoothJoin = true,
            IsLargeArc = isLargeArc
        };

        collection.Add(arc);
        return collection;
    }

    /// <summary>
    /// Appends a stroked straight segment and returns the same collection for chaining.
    /// </summary>
    public static PathSegmentCollection AddLine(this PathSegmentCollection collection, WinPoint point)
    {
        collection.Add(new LineSegment(point, true));
        return collection;
    }

    /// <summary>
    /// An annotation that cannot be drawn yields an empty even-odd PathGeometry rather than null,
    /// so callers such as GeneratePolyCloud can cast the result to PathGeometry on every path.
    /// </summary>
    public static Geometry GeneratePencil(this AnnotationViewModel annotation)
    {
        if (!annotation.CanBeDrawn)
        {
            return new PathGeometry
            {
                Figures = new PathFigureCollection(),
                FillRule = FillRule.EvenOdd
            };
        }

        // The dashed-style result is passed as the continuous flag, which merges each stroke's
        // curve pieces into one figure.
        var continuous = HasDashedLineStyle(annotation);

        var figures = annotation.Strokes.SelectMany(stroke => stroke.GenerateFiguresForStroke(annotation.IsAreaMeasure, continuous)).ToList();

        // Add the stabilisation line
        figures.Add(GetStabilisationLine(annotation));

        // Free-line measures get arrows oriented by the first and last segments across all strokes
        // flattened together, so a single-point annotation gets no arrows.
        if (annotation.IsFreeLineMeasure)
        {
            var points = annotation.Strokes.SelectMany(s => s.Points).ToArray();

            if (points.Length > 1)
            {
                var firstLine = new Line(points[0], points[1], "");
                var lastLine = new Line(points[^2], points[^1], "");

                figures.AddRange(GenerateArrowsForMeasure(firstLine, lastLine, annotation.Scale));
            }
        }

        return new PathGeometry(figures) {FillRule = FillRule.EvenOdd};
    }

    /// <summary>
    /// Smooths a stroke into quadratic Béziers, each running from the midpoint before a point,
    /// using that point as control, to the midpoint after it. For points A, B, C the figures are
    /// A→A→A, A→A→mid(A,B), mid(A,B)→B→mid(B,C) and mid(B,C)→C→C, so the curve starts and ends
    /// exactly on the stroke's end points and yields one figure more than there are points.
    /// </summary>
    static IEnumerable<PathFigure> GenerateFiguresForStroke(this Stroke stroke, bool isArea = false, bool continuous = false)
    {
        var points = stroke.Points.Select(point => point.ToWindowsPoint()).ToArray();
        var figures = new List<PathFigure>();

        if (points.Length < 1)
        {
            return figures;
        }

        // A single point is tripled so that it still produces a visible dot-sized set of figures.
        if (points.Length < 2)
        {
            points = new[] {points[0], points[0], points[0]};
        }

        // Two points are padded to three by repeating the last one, which makes the final curve
        // end on that point.
        if (points.Length < 3)
        {
            points = new[] {points[0], points[1], points[1]};
        }

        // For areas the first point is appended again so the smoothed curve closes back on its
        // start.
        points = isArea ? points.Concat(new[] {points.First()}).ToArray() : points;

        var point1 = points[0];
        var point2 = points[0];
        var point3 = points[0];
        var startAt = MidPoint(point2, point1);
        var endAt = MidPoint(point3, point2);

        figures.Add(GetFigureFromPoint(startAt, point2, endAt));

        for (var i = 1; i < points.Length; i++)
        {
            point1 = point2;
            point2 = point3;
            point3 = points[i];
            startAt = MidPoint(point2, point1);
            endAt = MidPoint(point3, point2);

            figures.Add(GetFigureFromPoint(startAt, point2, endAt));
        }

        point1 = point2;
        point2 = point3;
        startAt = MidPoint(point2, point1);
        endAt = MidPoint(point3, point2);

        figures.Add(GetFigureFromPoint(startAt, point2, endAt));

        // Every figure starts where the previous one ended, so joining their segments yields one
        // unbroken open figure.
        return continuous ? new[] {JoinFigures(figures)} : figures;
    }

    /// <summary>
    /// Callers guarantee at least one figure, because GenerateFiguresForStroke returns before
    /// joining when the stroke has no points.
    /// </summary>
    static PathFigure JoinFigures(List<PathFigure> figures)
    {
        var allSegments = figures.SelectMany(figure => figure.Segments);
        return new PathFigure(figures[0].StartPoint, allSegments, false);
    }

    static PathFigure GetFigureFromPoint(WinPoint startPoint, WinPoint segment1, WinPoint segment2)
    {
        var points = new[] {new QuadraticBezierSegment(segment1, segment2, true) {IsSmoothJoin = true}};
        return new PathFigure(startPoint, points, false);
    }

    /// <summary>
    /// Measures with unbounded space first so DesiredSize is valid before it is used for placement.
    /// </summary>
    public static void PlaceTextAccessoryInCanvas(this FrameworkElement element, AnnotationViewModel annotation)
    {
        element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        var p = annotation.GetFirstPoint().ToWindowsPoint();
        // Direction is decided by whether the end of the first stroke lies to the right of the
        // annotation's first point.
        var link = annotation.Strokes.First().Points.Last().ToWindowsPoint();
        var positiveDirection = link.X > p.X;
        double left;

        // The epsilon comparison treats only rotations of exactly 90 or 270 as landscape.
        if (Math.Abs(annotation.DocumentRotation - 90) < double.Epsilon || Math.Abs(annotation.DocumentRotation - 270) < double.Epsilon)
        {
            //In Landscape, fixed "padding between end of arrow and start of text text box" (65 dips, where on tablet mode Text has no padding)
            //when the label and callout are on the left move the label before the callout else after it, otherwise it crosses the callout
            left = positiveDirection ? p.X - element.DesiredSize.Width / 2 + element.DesiredSize.Height / 2 - element.DesiredSize.Height - 65 : p.X - element.DesiredSize.Width / 2 + element.DesiredSize.Height / 2 + 65;
        }
        else
        {
            //In Portriat, fixed "padding between end of arrow and start of text text box" (65 dips, where on tablet mode Text has no padding)
            //when the label and callout are on the left move the label before the callout else after it, otherwise it crosses the callout
            left = positiveDirection ? p.X - element.DesiredSize.Width - 65 : p.X + 65;
        }

        // The label is centred vertically on the first point.
        var top = p.Y - element.DesiredSize.Height / 2;

        Canvas.SetLeft(element, left);
        Canvas.SetTop(element, top);

        // Adjust the bounding box to be used for hit-testing. Note that due to the effective layout rounding,
        // the DesiredSize and the visual box may be slightly different in size.
        var left2 = positiveDirection ? left - 65 : left;
        var padded = new Size(element.DesiredSize.Width + 65, element.DesiredSize.Height);
        var visualBox = new Rect(new WinPoint(left2, top), padded);
        annotation.ArrowTextBoundingBox = visualBox.ToAnnotationBounds();
    }

    /// <summary>
    /// A missing top-left point is only traced, and the element keeps its previous Canvas position.
    /// </summary>
    public static void PlaceElementInCanvas(this FrameworkElement element, AnnotationViewModel annotation)
    {
        var point = annotation.TopLeftPoint?.ToWindowsPoint();

        if (point is null)
        {
            LoggerFactoryExtensions.GetLogger("AnnotationManager").Trace($"Annotation {annotation} has an invalid first point");
            return;
        }

        if (annotation.AnnotationType == AnnotationType.Highlighter)
        {
            // The highlighter offset shrinks as zoom grows: at Scale 2 it is 25 / 2 = 12.5 units
            // on both axes.
            var highlightToPenRatio = 25d / annotation.Scale;
            // Highlighters are placed from their bounding box, and those that cannot be drawn are
            // parked far off-canvas at -10000, -10000.
            point = annotation.CanBeDrawn ? annotation.BoundingBox.TopLeft().ToWindowsPoint() : new WinPoint(-10000, -10000);
            point = new WinPoint(point.Value.X - highlightToPenRatio, point.Value.Y - highlightToPenRatio);
        }

        ApplyAnnotationThicknessOffset(element, annotation, point.Value, out var left, out var top);

        // Use the adjusted point to place the element in the Canvas
        Canvas.SetLeft(element, left);
        Canvas.SetTop(element, top);
    }

    /// <summary>
    /// Text elements are shifted by their border thickness; all other types go through the
    /// stroke-thickness rule.
    /// </summary>
    public static void ApplyAnnotationThicknessOffset(FrameworkElement element, AnnotationViewModel annotation, WinPoint point, out double left, out double top)
    {
        if (annotation.AnnotationType == AnnotationType.Text)
        {
            ApplyAnnotationThicknessOffsetText(element, annotation, point, out left, out top);
            return;
        }

        ApplyAnnotationThicknessOffsetOther(element, annotation, point, out left, out top);
    }

    /// <summary>
    /// Only a Grid whose first child is a Border contributes an offset, taken from the Border's
    /// left thickness and applied to both axes; any other element keeps the point unchanged.
    /// </summary>
    static void ApplyAnnotationThicknessOffsetText(FrameworkElement element, AnnotationViewModel annotation, WinPoint point, out double left, out double top)
    {
        var borderThickness = 0d;
        var children = (element as Grid)?.Children;

        if (children != null)
        {
            if ((children[0] as Border)?.BorderThickness.Left is {} d)
            {
                borderThickness = d;
            }
        }

        left = point.X - borderThickness;
        top = point.Y - borderThickness;
    }

    /// <summary>
    /// WPF centres a stroke on the geometry outline, so for types listed in
    /// AnnotationWithThicknessOffset the element moves up and left by half the stroke width to keep
    /// that outer half in place. Non-shape elements count as zero thickness.
    /// </summary>
    static void ApplyAnnotationThicknessOffsetOther(FrameworkElement element, AnnotationViewModel annotation, WinPoint point, out double left, out double top)
    {
        var applyOffset = AnnotationWithThicknessOffset.Contains(annotation.AnnotationType);
        var strokeThickness = (element as System.Windows.Shapes.Shape)?.StrokeThickness ?? 0;
        left = applyOffset ? point.X - strokeThickness / 2 : point.X;
        top = applyOffset ? point.Y - strokeThickness / 2 : point.Y;
    }

    /// <summary>
    /// updatePath is only forwarded to GeneratePolyCloud.
    /// </summary>
    public static PathGeometry GeneratePoly(this AnnotationViewModel annotation, bool updatePath = false)
    {
        if (!annotation.CanBeDrawn)
        {
            return new PathGeometry();
        }

        var lines = annotation.GetLines().ToArray();

        if (lines.Length < 1)
        {
            return new PathGeometry();
        }

        if (annotation.AnnotationType == AnnotationType.PolyCloud)
        {
            return annotation.GeneratePolyCloud(updatePath);
        }

        // Generate a path geometry for the connected line segments
        var pathSegments = new PathSegmentCollection();
        // Only each line's end point is added after the figure starts at the first line's start,
        // so the lines are drawn as one connected chain.
        foreach (var line in lines)
        {
            pathSegments.AddLine(line.End.ToWindowsPoint());
        }

        var pathFigures = new List<PathFigure>();
        // The figure is closed only for area annotations, turning the chain into a polygon.
        var connectedLinePath = new PathFigure(lines[0].Start.ToWindowsPoint(), pathSegments, annotation.IsArea);
        // The stabilisation line is added before the shape, giving it the lower figure index.
        pathFigures.Add(GetStabilisationLine(annotation));
        pathFigures.Add(connectedLinePath);

        if (annotation.IsMeasureWithArrows)
        {
            // Generate arrow geometry for the arrows at the ends of line-based measurements

            var firstLine = lines.FirstOrDefault();
            // Callouts use their first line for both arrows, so the end arrow sits at the end of
            // that first line rather than the last one.
            var lastLine = annotation.AnnotationType == AnnotationType.Callout ? firstLine : lines.LastOrDefault();
            pathFigures.AddRange(GenerateArrowsForMeasure(firstLine, lastLine, annotation.Scale));
        }

        return new PathGeometry(pathFigures.ToArray()) {FillRule = FillRule.EvenOdd};
    }

    /// <summary>
    /// Generates the <see cref="PathFigureCollection"/> that represents the measurement-indicating arrows for a line.
    /// </summary>
    /// <param name="startArrowLine"> The line defining the orientation of the arrow at the start of the line.</param>
    /// <param name="endArrowLine"> The line defining the orientation of the arrow at the end of the line.</param>
    /// <param name="scale"> The zoom scale of the document.</param>
    public static PathFigureCollection GenerateArrowsForMeasure(Line startArrowLine, Line endArrowLine, float scale)
    {
        // Dividing by scale keeps the arrow a constant on-screen size: at scale 2 it is 7 document
        // units long.
        var arrowLength = 14 / scale;
        var amendmentLength = arrowLength;

        // Calculate the arrow head points
        var startArrowClockwiseAmendmentPoint = Point.PlacePointOnLineAtRadius(startArrowLine.Start, startArrowLine.End, arrowLength);
        var startArrowCounterClockwiseAmendmentPoint = Point.PlacePointOnLineAtRadius(startArrowLine.Start, startArrowLine.End, -arrowLength);
        var startArrowClockwiseAmendmentEndPoint = Point.PlacePointOnLineAtRadius(startArrowLine.Start, startArrowLine.End, arrowLength, amendmentLength);
        var startArrowCounterClockwiseAmendmentEndPoint = Point.PlacePointOnLineAtRadius(startArrowLine.Start, startArrowLine.End, -arrowLength, amendmentLength);
        // The end arrow reverses the line's points and flips the radius signs relative to the
        // start arrow, so both heads are built from their own tip outward.
        var endArrowClockwiseAmendmentPoint = Point.PlacePointOnLineAtRadius(endArrowLine.End, endArrowLine.Start, -arrowLength);
        var endArrowCounterClockwiseAmendmentPoint = Point.PlacePointOnLineAtRadius(endArrowLine.End, endArrowLine.Start, arrowLength);
        var endArrowClockwiseAmendmentEndPoint = Point.PlacePointOnLineAtRadius(endArrowLine.End, endArrowLine.Start, -arrowLength, amendmentLength);
        var endArrowCounterClockwiseAmendmentEndPoint = Point.PlacePointOnLineAtRadius(endArrowLine.End, endArrowLine.Start, arrowLength, amendmentLength);

        var collection = new PathFigureCollection();

        var arrowLineSegments = new PathSegmentCollection();

        // Visit order: clockwise point, counter-clockwise point, tip, clockwise end point, tip,
        // counter-clockwise end point. Returning to the tip between the two barbs keeps every
        // stroke anchored at the line end.
        foreach (var point in new[]
                              {
                                  startArrowClockwiseAmendmentPoint, startArrowCounterClockwiseAmendmentPoint, startArrowLine.Start, startArrowClockwiseAmendmentEndPoint, startArrowLine.Start,
                                  startArrowCounterClockwiseAmendmentEndPoint
                              })
        {
            arrowLineSegments.AddLine(point.ToWindowsPoint());
        }

        // The figure begins at the tip and is tagged so SplitOffMeasureTips can separate it later.
        collection.Add(MeasureTipFigure(startArrowLine.Start.ToWindowsPoint(), arrowLineSegments));

        arrowLineSegments = new PathSegmentCollection();

        foreach (var point in new[]
                              {
                                  endArrowClockwiseAmendmentPoint, endArrowCounterClockwiseAmendmentPoint, endArrowLine.End, endArrowClockwiseAmendmentEndPoint, endArrowLine.End,
                                  endArrowCounterClockwiseAmendmentEndPoint
                              })
        {
            arrowLineSegments.AddLine(point.ToWindowsPoint());
        }

        collection.Add(MeasureTipFigure(endArrowLine.End.ToWindowsPoint(), arrowLineSegments));

        return collection;
    }

    /// <summary>
    /// The figure is left open and marked through IsMeasureTipProperty.
    /// </summary>
    private static PathFigure MeasureTipFigure(WinPoint start, PathSegmentCollection segments)
    {
        var figure = new PathFigure(start, segments, false);
        figure.SetValue(IsMeasureTipProperty, true);
        return figure;
    }

    private static bool IsMeasureTip(this PathFigure figure)
    {
        return (bool)figure.GetValue(IsMeasureTipProperty);
    }

    /// <summary>
    /// Returns null when no figure is tagged. Otherwise the clone is made before any change, then
    /// the original keeps stroked segments only on ordinary figures and the clone only on tip
    /// figures, pairing them by figure index. The original geometry is therefore changed in place,
    /// and the clone with only tips stroked is returned.
    /// </summary>
    private static PathGeometry? SplitOffMeasureTips(this PathGeometry geometry)
    {
        if (!geometry.Figures.Any(f => f.IsMeasureTip()))
        {
            return null;
        }

        var stripped = geometry.Clone();

        for (var f = 0; f < geometry.Figures.Count; f++)
        {
            var figureSource = geometry.Figures[f].IsMeasureTip() ? geometry.Figures[f] : stripped.Figures[f];

            foreach (var segment in figureSource.Segments)
            {
                segment.IsStroked = false;
            }
        }

        return stripped;
    }

    public static PathGeometry GeneratePolyCloud(this AnnotationViewModel annotation, bool updatePath = false)
    {
        var points = annotation.Strokes.SelectMany(s => s.Points).ToList();

        // Four or fewer points, or no arcs from GetEqualArcs, fall back to the smoothed pencil
        // geometry, which is always a PathGeometry.
        if (points.Count <= 4)
        {
            return (annotation.GeneratePencil() as PathGeometry)!;
        }

        var curves = annotation.GetEqualArcs();

        if (curves.Length == 0)
        {
            return (annotation.GeneratePencil() as PathGeometry)!;
        }

        var arcPath = new PathSegmentCollection();

        foreach (var c in curves)
        {
            // Each arc becomes a quadratic Bézier using CP as control and P2 as end point, so
            // consecutive arcs are expected to chain end to start.
            arcPath.Add(new QuadraticBezierSegment(c.CP.ToWindowsPoint(), c.P2.ToWindowsPoint(), true));
        }

        // An unstroked diagonal from the bounding box's top-left to its bottom-right makes the
        // geometry's extent cover the whole box without drawing anything.
        var bound = new PathFigure(annotation.BoundingBox.TopLeft().ToWindowsPoint(), new[] {new LineSegment(annotation.BoundingBox.BottomRight().ToWindowsPoint(), false)}, false);

        var figures = new PathFigureCollection(
                                               new[]
                                               {
                                                   bound,

                                                   new PathFigure(curves[0].P1.ToWindowsPoint(), arcPath, true)
                                               })
                      .ToArray();

        var geometry = new PathGeometry(figures)
        {
            FillRule = FillRule.EvenOdd
        };

        // Side effect: the view model's render bounds are replaced with this geometry's bounds.
        annotation.RenderBoundingBox = geometry.Bounds.ToAnnotationBounds();
        return geometry;
    }

    public static Geometry GenerateLine(this AnnotationViewModel annotation)
    {
        if (!annotation.CanBeDrawn)
        {
            return Geometry.Empty;
        }

        // Only the first two points of the first stroke are used, so the stroke needs at least two
        // points.
        var line = annotation.Strokes[0];
        var p1 = line.Points[0].ToWindowsPoint();
        // The line is expressed relative to its first point and starts at the origin, so the
        // element supplies the absolute position.
        var p2 = line.Points[1].ToWindowsPoint().AsRelativeTo(p1);
        return new LineGeometry
               {
                   StartPoint = new WinPoint(0, 0),
                   EndPoint = p2
               };
    }

    public static Geometry GenerateCheckmark(this AnnotationViewModel annotation)
    {
        if (!annotation.CanBeDrawn)
        {
            return Geometry.Empty;
        }

        var line = annotation.Strokes[0];
        var referencePointLocation = line.Points[0].ToWindowsPoint();

        // The rotation picks which three stroke points form the two strokes of the mark; any
        // rotation other than 0, 90 or 180 uses the last set, so the stroke must hold at least
        // nine points for that case.
        var indices = annotation.DocumentRotation switch
                      {
                          180 => new[] {5, 1, 6},
                          90 => new[] {7, 5, 0},
                          0 => new[] {3, 7, 2},
                          _ => new[] {1, 3, 8}
                      };

        // All three points are made relative to the stroke's first point. The path starts at the
        // first chosen point and runs through the other two as an open shape.
        var referencePoint = (line.Points[indices[0]]).ToWindowsPoint().AsRelativeTo(referencePointLocation);
        var line2 = (line.Points[indices[1]]).ToWindowsPoint().AsRelativeTo(referencePointLocation);
        var line3 = (line.Points[indices[2]]).ToWindowsPoint().AsRelativeTo(referencePointLocation);

        var pathSegmentCollection = new PathSegmentCollection();
        pathSegmentCollection.AddLine(line2);
        pathSegmentCollection.AddLine(line3);
        return pathSegmentCollection.ToSimplePathGeometry(referencePoint, false, FillRule.EvenOdd);
    }

    /// <summary>
    /// Outlines a block arrow pointing along +X with its tip at (length, 0). For length 100, tail
    /// 2, head width 10 and head length 5 the points are (0,1), (95,1), (95,5), (100,0), (95,-5),
    /// (95,-1), (0,-1).
    /// </summary>
    private static WinPoint[] GetAxisAlignedArrowPoints(double length, double tailWidth, double headWidth, double headLength)
    {
        var lengthMinusHeadLength = length - headLength;

        return new[]
               {
                   new WinPoint(0, tailWidth / 2),
                   new WinPoint(lengthMinusHeadLength, tailWidth / 2),
                   new WinPoint(lengthMinusHeadLength, headWidth / 2),
                   new WinPoint(length, 0),
                   new WinPoint(lengthMinusHeadLength, -headWidth / 2),
                   new WinPoint(lengthMinusHeadLength, -tailWidth / 2),
                   new WinPoint(0, -tailWidth / 2)
               };
    }

    /// <summary>
    /// The matrix rotates +X onto the direction of delta and translates the origin to start, so the
    /// axis-aligned outline ends exactly on the line's end point.
    /// </summary>
    private static Transform GetTransformForStartPoint(WinPoint start, Vector delta)
    {
        var cos = delta.X / delta.Length;
        var sin = delta.Y / delta.Length;

        return new MatrixTransform(cos, sin, -sin, cos, start.X, start.Y);
    }

    private static Geometry GenerateArrowGeometry(AnnotationViewModel annotation)
    {
        // Annotations without lines produce Geometry.Empty; otherwise only the first line is drawn
        // as an arrow.
        if (!annotation.GetLines().Any())
        {
            return Geometry.Empty;
        }

        return GenerateArrowGeometry(annotation.GetLines().First(), annotation.Text, annotation.Thickness, annotation.Scale, annotation);
    }

    private static Geometry GenerateArrowGeometry(Line line, string text, double thickness, double scale, AnnotationViewModel annotation)
    {
        // Generate straight arrow, and then transform it to have the correct origin, offset and rotation.
        var start = line.Start.ToWindowsPoint();
        var point2 = line.End.ToWindowsPoint();

        // Convert from PDF-relative to absolute
        var absoluteThickness = thickness / scale * 0.5;

        // The start and end points expressed relative to the start point
        var delta = point2 - start;
        var transform = GetTransformForStartPoint(start, delta);

        const double magic = 0.33333;
        var points = GetAxisAlignedArrowPoints(delta.Length, absoluteThickness * magic, absoluteThickness * 10, absoluteThickness * 5)
                     .Select(p => transform.Transform(p))
                     .ToArray();

        var segments = new PathSegmentCollection();

        // The first outline point becomes the figure start, so only the remaining six points are
        // added as segments.
        foreach (var p in points.Skip(1))
        {
            segments.AddLine(p);
        }

        if (!string.IsNullOrEmpty(text))
        {
            // The leader direction is set from the arrow's horizontal direction and stored on the
            // view model for the text accessory.
            var positiveDirection = point2.X > start.X;
            annotation.AccessoryOrientation = positiveDirection ? AccessoryOrientation.Right : AccessoryOrientation.Left;

            // The last outline point lies on the tail beside the start point.
            var last = points.Last();

            //fixed padding to text, but on mobile padding is included when Text
            var xPos = positiveDirection ? last.X - 65 : last.X + 65;
            segments.AddLine(new WinPoint(xPos, last.Y));
        }

        var figure = segments.ToPathFigure(points.First(), true);

        var g = new PathGeometry(new[] {figure});
        // Freezing makes the geometry immutable, so it can be shared and read from any thread.
        g.Freeze();
        return g;
    }
}
