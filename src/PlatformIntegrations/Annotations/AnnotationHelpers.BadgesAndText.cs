/*
 * Builds and refreshes the WPF elements that draw annotations on a canvas: stamp grids, measure
 * badges (round or rectangular labels with lengths, letters, or perimeter and area), text blocks
 * with a small info widget, and a rotated label for a dimension line. GenerateTextElement builds
 * the text tree once and then calls UpdateText on it, so both paths share one layout pass.
 * UpdateText finds parts by the names set at creation ("TextBorder", "Description", "Background",
 * "Foreground"), so those names must stay in step. Most sizes are divided by annotation.Scale so
 * they look the same at any zoom. Measured text sizes are doubled when stored as bounding boxes,
 * and badge locations are halved when placed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Controls.ViewerControls;
using LannoDor.Core.Helpers.Geometries;
using LannoDor.Core.Style;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Core.ViewModels.Editor;
using LannoDor.Extensions;
using Color = System.Drawing.Color;
using Colors = LannoDor.Core.Style.Theme.Colors;
using ClientEntities = LannoDor.Client.Entities;
using FontFamily = System.Windows.Media.FontFamily;
using Geometries = LannoDor.Core.Helpers.Geometries;
using GeometryCollection = LannoDor.Core.Helpers.Geometries.GeometryCollection;
using Point = System.Windows.Point;
using Rectangle = LannoDor.Client.Entities.Annotations.Rectangle;
using LineStackingStrategy = System.Windows.LineStackingStrategy;
using TextBlock = System.Windows.Controls.TextBlock;
using Line = LannoDor.Client.Entities.Annotations.Line;
using Size = System.Windows.Size;

namespace LannoDor.PlatformIntegrations.Annotations;

public static partial class AnnotationHelpers
{
    /// <summary>
    /// Sizes the stamp grid from half its bounding box, turned by the negative document rotation,
    /// and then places it on the canvas. Example: a 200x100 box at rotation 90 gives point
    /// (100,50), which turns to (50,-100), so the grid is 50 wide and 100 high. Taking absolute
    /// values lets the sides swap without going negative.
    /// </summary>
    public static void UpdateStamp(this Grid grid, AnnotationViewModel annotation)
    {
        Rectangle catchRect = annotation.BoundingBox;
        Point catchPoint = new Point(catchRect.Width / 2, catchRect.Height / 2);

        // Closed annotations are drawn at 0.3 opacity, here and in the text methods below.
        grid.Opacity = annotation.IsClosed ? 0.3f : 1f;
        if (annotation.DocumentRotation != 0)
        {
            var rotateTransform = new RotateTransform(-annotation.DocumentRotation);
            catchPoint = rotateTransform.Transform(catchPoint);
        }

        grid.Width = Math.Abs(catchPoint.X);
        grid.Height = Math.Abs(catchPoint.Y);
        grid.PlaceElementInCanvas(annotation);
    }

    /// <summary>
    /// Returns an empty array when nothing can be shown. Otherwise it picks badges by type: one for
    /// a tape, one per side for polygons and ellipses, and one middle badge or an area badge for
    /// polylines and rectangles. Types outside the switch get no badges. updatePath is not read.
    /// </summary>
    public static FrameworkElement[] GenerateMeasureBadges(this AnnotationViewModel annotation,
        bool updatePath = false)
    {
        if (!annotation.CanBeDrawn || !annotation.HasMeasureBadges) return [];
        // Only the first stroke's points are used for placing badges.
        ClientEntities.Annotations.Point[] points = annotation.Strokes.First().Points;
        // A single point gets a line from that point to itself, because GetLines needs more than
        // one point.
        bool bypassLines = points.Length == 1;
        Line[] singlePointLine =
            bypassLines ? [new Line(points[0], points[0], "")] : [.. annotation.GetLines()];
        // A first line whose Length is zero ends the method with no badges.
        if (singlePointLine.Length < 1 || (singlePointLine.First().Length) == 0)
            return [];
        MeasureViewModel measure = annotation.Measure;
        // && binds tighter than ||, so this reads (no measure and not a tape) or no strokes. A
        // tape goes on even without a measure.
        if (measure == null && annotation.AnnotationType != AnnotationType.Tape || annotation.Strokes.Length == 0)
            return [];
        List<FrameworkElement> badges = new List<FrameworkElement>();
        AnnotationType annotationType = annotation.AnnotationType;
        // Ellipses count as rectangular here. That decides the area badge and how many sides get
        // badges below.
        bool isRectangle = annotationType == AnnotationType.Rectangle || annotationType == AnnotationType.Ellipse;
        bool displayMeasure = annotation.DisplayMeasure;
        ClientEntities.Annotations.Point firstPoint = points[0];
        // With one point, the second point falls back to the first, which makes a zero-length line
        // in the Polygon/Ellipse branch.
        ClientEntities.Annotations.Point secondPoint = points.Count() > 1 ? points[1] : points[0];
        switch (annotationType)
        {
            case AnnotationType.Tape:
                ClientEntities.Annotations.Point tapeMeasurePoint;
                if (points.Count() < 2)
                {
                    tapeMeasurePoint = points[0];
                }
                else
                {
                    // A tape's badge sits halfway between its first two points. Any later points
                    // are ignored.
                    tapeMeasurePoint = new Line(points[0], points[1], "").Middle();
                }

                badges.Add(GenerateMeasureBadge(annotation, tapeMeasurePoint, 0, bypassLines));
                break;
            case AnnotationType.Polyline:
            case AnnotationType.Rectangle:
                // Polylines always land here, since isRectangle is false for them. A rectangle
                // gets this middle badge only when measures are hidden, so its badge shows a
                // letter instead of a length.
                if (!isRectangle || !displayMeasure)
                {
                    ClientEntities.Annotations.Point measurePoint = annotation.Strokes[0].MiddlePoint();
                    badges.Add(GenerateMeasureBadge(annotation, measurePoint, 0, bypassLines));
                }

                // A rectangle with measures shown and more than two points gets only the combined
                // perimeter and area badge. With two or fewer points it gets no badge at all.
                if (isRectangle && displayMeasure && points.Length > 2)
                {
                    badges.Add(GenerateAreaAndPerimeterBadge(annotation));
                }

                break;
            case AnnotationType.Polygon:
            case AnnotationType.Ellipse:
                if (measure != null)
                {
                    // The lines are rebuilt here, so an ellipse or polygon gets one badge per side
                    // from GetLines.
                    singlePointLine = points.Count() > 1 ? [.. annotation.GetLines()] : [new Line(firstPoint, secondPoint, "")];
                    // An ellipse with fewer than three points keeps only its first line, which
                    // gives a single badge.
                    Line[] lines = isRectangle && points.Length < 3
                        ? [singlePointLine[0]]
                        : singlePointLine;

                    for (var i = 0; i < lines.Count(); i++)
                    {
                        Line line = lines[i];
                        // The loop index is the stroke index, so badge i reads measure.Strokes[i].
                        // GetLines must return sides in the same order as the measure's strokes.
                        badges.Add(GenerateMeasureBadge(annotation, line.Middle(), i, bypassLines));
                    }

                    if (isRectangle && displayMeasure && points.Length > 2)
                    {
                        badges.Add(GenerateAreaAndPerimeterBadge(annotation));
                    }
                }

                break;

            default:
                break;
        }

        return badges.ToArray();
    }

    /// <summary>
    /// If the area in pixels is still zero, it first asks the annotation manager to count the
    /// pixels for this annotation, with no cancellation. It then shows "P: …" and "A: …" on two
    /// left-aligned lines, centred on the bounding box, in a rectangular badge with no override
    /// marker.
    /// </summary>
    public static FrameworkElement GenerateAreaAndPerimeterBadge(AnnotationViewModel annotation)
    {
        if (annotation.Measure.AreaInPixels == 0)
        {
            annotation.AnnotationManager.CountPixelsForArea(CancellationToken.None, annotation.Id,
                annotation.AnnotationManagerContextId);
        }

        ClientEntities.Annotations.Point middlePoint = annotation.BoundingBox.Center();
        return GetMeasureBadgeFrameworkElement($"P: {annotation.Measure.Perimeter}{Environment.NewLine}A: {annotation.Measure.Area}", annotation, middlePoint, addOverrideMarker: false, rectangularMeasure: true, textAlignment: TextAlignment.Left);
    }

    [SuppressMessage("ReSharper", "UseIndexFromEndExpression")]
    public static FrameworkElement? GenerateMeasureBadge(AnnotationViewModel annotation,
        ClientEntities.Annotations.Point badgeLocation, int strokeIndex, bool isInitial)
    {
        MeasureViewModel? measure = annotation.Measure;
        var isTape = annotation.AnnotationType == AnnotationType.Tape;
        var displayMeasure = annotation.DisplayMeasure;

        if (measure == null) return null;

        string? strokeDistance = null;
        // ElementAtOrDefault gives null when strokeIndex is past the end, so strokeDistance and
        // isOverride then stay unset.
        var measureStroke = measure.Strokes.ElementAtOrDefault(strokeIndex);
        if (measureStroke != null && displayMeasure)
        {
            strokeDistance = measureStroke.EffectiveLengthText;
        }

        var text = string.Empty;
        // A badge is marked as overridden when the stroke has a LengthOverride value, whether or
        // not measures are shown.
        var isOverride = measureStroke?.LengthOverride.HasValue ?? false;

        bool rectangularMeasure;

        if (isTape)
        {
            text = "★";
            rectangularMeasure = displayMeasure;

            if (displayMeasure && strokeDistance is not null)
            {
                text += $" {strokeDistance}";
            }
        }
        else
        {
            if (isInitial)
            {
                text = "-";
            }
            else if (displayMeasure)
            {
                text = strokeDistance;
            }
            else
            {
                text = measureStroke?.Letter ?? string.Empty;
            }

            // A one-character letter such as "A" gives a round badge. Longer text such as "AB", or
            // any shown measure, gives a rectangle that fits its content.
            rectangularMeasure = displayMeasure || text.Length > 1;
        }

        return GetMeasureBadgeFrameworkElement(text, annotation, badgeLocation, isOverride,
            addOverrideMarker: !isInitial & displayMeasure, rectangularMeasure: rectangularMeasure);
    }

    /// <summary>
    /// Builds a bordered TextBlock centred on half of badgeLocation. Round badges have a fixed
    /// BadgeSize/scale square with a large corner radius. Rectangular badges have no corner radius
    /// and size to their text.
    /// </summary>
    private static FrameworkElement GetMeasureBadgeFrameworkElement(
        string text,
        AnnotationViewModel annotation,
        ClientEntities.Annotations.Point badgeLocation,
        bool isOverride = false,
        bool addOverrideMarker = true,
        bool rectangularMeasure = false,
        TextAlignment textAlignment = TextAlignment.Center)
    {
        float scale = annotation.Scale;
        Border border = new Border
        {
            BorderThickness = new Thickness(1 / scale),
            BorderBrush = Brushes.White,
            CornerRadius = rectangularMeasure ? new CornerRadius(0) : new CornerRadius(100d / scale),
            Background = Colors.Grey800.ToBrush(0.8f)
        };

        if (!rectangularMeasure)
        {
            // A fixed square combined with a corner radius of 100/scale, which is larger than half
            // the side, is what makes the badge round.
            border.Width = BadgeSize / scale;
            border.Height = BadgeSize / scale;
        }

        TextBlock textBlock = new TextBlock
        {
            Foreground = Brushes.White,
            Background = Brushes.Transparent,
            FontFamily = TextElementFontFamily,
            FontSize = MeasureFontSize / scale,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            TextAlignment = textAlignment,
            TextWrapping = TextWrapping.Wrap,
            Padding = new Thickness(2d / scale, 2d / scale, 2d / scale, 0),
            Margin = new Thickness(2d / scale)
        };

        // An overridden badge swaps colours, using a dark border and text on a white background.
        // When asked, it puts a Font Awesome glyph at 80% of the text size in front of the text.
        if (isOverride)
        {
            border.BorderBrush = Colors.Grey800.ToBrush();
            border.Background = System.Drawing.Color.White.ToBrush(0.8f);
            textBlock.Foreground = Colors.Grey800.ToBrush();

            if (addOverrideMarker)
            {
                textBlock.Inlines.Add(new Run
                {
                    Text = "\uf303 ",
                    FontFamily = WpfConstants.FontAwesomeFontFamily,
                    FontSize = textBlock.FontSize * 0.8
                });
            }
        }

        textBlock.Inlines.Add(new Run(text));
        border.Child = textBlock;
        // The LayoutTransform is set before Measure, so DesiredSize below is the size of the
        // turned box. Centring then holds at any document rotation.
        border.LayoutTransform = new RotateTransform(-annotation.DocumentRotation);
        border.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        Size desiredSize = border.DesiredSize;
        // The badge is centred on half the location. Example: location (200,100) with a 40x20
        // badge gives left 80 and top 40.
        var left = badgeLocation.X / 2 - desiredSize.Width / 2;
        var top = badgeLocation.Y / 2 - desiredSize.Height / 2;
        border.RenderTransform = new TranslateTransform(left, top);

        return border;
    }

    /// <summary>
    /// Uses half the annotation font size, but never less than 1. For example, FontSize 1 gives 1
    /// instead of 0.5.
    /// </summary>
    private static double GetFontSize(this AnnotationViewModel annotation)
    {
        return Math.Max(annotation.FontSize / 2, 1);
    }

    /// <summary>
    /// Line height equals font size. With BlockLineHeight stacking, lines are therefore spaced
    /// exactly one font size apart.
    /// </summary>
    private static double GetLineHeight(this AnnotationViewModel annotation)
    {
        return GetFontSize(annotation);
    }

    /// <summary>
    /// Reapplies an annotation's state to a text tree built by GenerateTextElement: widget
    /// visibility and bounds, text, border, the offset of the info widget, and the render
    /// transform. It then places the tree on the canvas. Returns null when no "TextBorder" child is
    /// found.
    /// </summary>
    public static FrameworkElement UpdateText(this Grid textContainer, AnnotationViewModel annotation)
    {
        // Cleared first and set again only for Text annotations at the end, so other types are
        // left with no render bounding box.
        annotation.RenderBoundingBox = null;
        var border = textContainer.FindChildControl<Border>("TextBorder");
        if (border == null)
            return null;
        var textBlock = border.Child as TextBlock;
        Grid widgetContainer = textContainer.FindChildControl<Grid>("Description");
        TextBlock background = widgetContainer.FindChildControl<TextBlock>("Background");
        TextBlock foreground = widgetContainer.FindChildControl<TextBlock>("Foreground");
        background.FontSize = 20 / annotation.Scale;
        foreground.FontSize = 20 / annotation.Scale;
        // The widget is measured at once so that its new font size feeds the layout below.
        widgetContainer.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

        if (annotation.IsMainEditor)
        {
            // Widget bounds come from RenderSize and the ancestor transform, which reflect the
            // last arrange pass rather than the sizes just set.
            Rectangle? widgetBoundingBox = GetWidgetBoundingBox(textContainer, widgetContainer, annotation);
            annotation.WidgetBoundingBox = widgetBoundingBox;
            // The widget appears only in the main editor, and only when its bounds could be found
            // and the description has visible text. Anywhere else it stays hidden and has no
            // bounds.
            var hasWidget = widgetBoundingBox != null
                            && !string.IsNullOrWhiteSpace(annotation?.TextInfo?.Description);
            widgetContainer.IsHitTestVisible = hasWidget;
            widgetContainer.Visibility = hasWidget ? Visibility.Visible : Visibility.Hidden;
        }
        else
        {
            annotation.WidgetBoundingBox = null;
            widgetContainer.Visibility = Visibility.Hidden;
        }

        // Updating the inner TextBlock may also resize the annotation's bounding box from the
        // measured text.
        UpdateText(textBlock, annotation);
        border.BorderBrush = annotation.ShowBorder ? annotation.Color.ToBrush() : Brushes.Transparent;
        border.Background = (annotation.TextInfo?.HasBackground ?? false) ? Brushes.White : Brushes.Transparent;

        // Thickness is only changed when the border is shown. A hidden border keeps its old
        // thickness behind a transparent brush.
        if (annotation.ShowBorder)
        {
            border.BorderThickness = new Thickness(annotation.Thickness / annotation.Scale);
        }

        // Measuring again here keeps the DesiredSize values read below current with the new text
        // and font.
        textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        textContainer.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

        TranslateTransform translateTransform = (TranslateTransform)widgetContainer.RenderTransform;
        var isArrowWithText = annotation.AccessoryOrientation == AccessoryOrientation.Horizontal
                              && annotation.DocumentRotation != 180
                              && annotation.AnnotationType == AnnotationType.Arrow;
        // For a horizontal arrow not at rotation 180, the widget sits 14/scale to the left.
        // Otherwise it sits at the right edge of the text.
        translateTransform.X = isArrowWithText
            ? -14 / annotation.Scale
            : textBlock.DesiredSize.Width;
        widgetContainer.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        // This Y offset replaces the -32/scale set in GenerateTextElement, because that method
        // ends by calling this one.
        translateTransform.Y = -14 / annotation.Scale;

        var transformGroup = new TransformGroup();
        // The annotation's local matrix is applied first, and the counter-rotation for the
        // document comes after it.
        transformGroup.Children.Add(annotation.LocalRenderMatrix.ToTransform());

        if (annotation.AnnotationType == AnnotationType.Arrow)
        {
            // Arrow text turns about the centre of its container and is placed as an accessory.
            // Other types turn about the origin and are placed as ordinary elements.
            transformGroup.Children.Add(new RotateTransform(
                -annotation.DocumentRotation,
                textContainer.DesiredSize.Width / 2,
                textContainer.DesiredSize.Height / 2));

            textContainer.RenderTransform = transformGroup;
            textContainer.PlaceTextAccessoryInCanvas(annotation);
        }
        else
        {
            transformGroup.Children.Add(new RotateTransform(-annotation.DocumentRotation));

            textContainer.RenderTransform = transformGroup;
            textContainer.PlaceElementInCanvas(annotation);
        }

        foreach (var child in widgetContainer.Children.OfType<TextBlock>())
        {
            // The widget glyphs are turned by the negative annotation Rotation, which is separate
            // from the document rotation used above.
            child.RenderTransform = new RotateTransform(-annotation.Rotation);
        }

        textContainer.Opacity = annotation.IsClosed ? 0.3f : 1f;

        if (annotation.AnnotationType == AnnotationType.Text)
        {
            // Rect.Transform gives the axis-aligned box of the turned rectangle. Example: 100x40
            // at rotation 90 becomes 40x100 at (0,-100). That box is then converted to world
            // position.
            var textBounds = new Rect(textContainer.RenderSize);
            var matrix = new Matrix();
            matrix.Rotate(-annotation.DocumentRotation);
            textBounds.Transform(matrix);
            annotation.RenderBoundingBox = annotation.ToWorldPosition(textBounds.ToAnnotationBounds());
        }

        return textContainer;
    }

    /// <summary>
    /// Sets the text, font, line height and colour. For non-arrow annotations with text, the
    /// bounding box becomes twice the measured size plus padding. Example: 50x12 text with padding
    /// 10 gives 110x34. Padding is multiplied by scale, while other sizes divide by it.
    /// </summary>
    private static void UpdateText(this TextBlock textContainer, AnnotationViewModel annotation)
    {
        var padding = annotation.AnnotationType == AnnotationType.Arrow ? ArrowWithTextPadding : TextPadding;
        padding *= annotation.Scale;

        textContainer.Text = annotation.Text;
        textContainer.FontSize = annotation.GetFontSize();
        textContainer.LineHeight = annotation.GetLineHeight();
        textContainer.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
        textContainer.Foreground = annotation.Color.ToBrush();

        if (string.IsNullOrEmpty(annotation.Text) || annotation.AnnotationType == AnnotationType.Arrow)
            return;

        textContainer.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        Size desiredSize = textContainer.DesiredSize;
        annotation.UpdateBoundingBoxWithSize((float)(desiredSize.Width * 2 + padding),
            (float)(desiredSize.Height * 2 + padding));
    }

    /// <summary>
    /// Builds a Grid holding a "TextBorder" around the text and a "Description" widget grid. It
    /// then runs UpdateText(Grid) on the result, so the final colours, transforms and widget state
    /// come from that pass. With bypassUpdateBoundingBox the text is only measured, and the
    /// annotation's bounding box is left alone.
    /// </summary>
    private static FrameworkElement GenerateTextElement(
        AnnotationViewModel annotation,
        bool bypassUpdateBoundingBox = false)
    {
        var padding = annotation.AnnotationType == AnnotationType.Arrow ? ArrowWithTextPadding : TextPadding;
        padding *= annotation.Scale;
        TextBlock textBlock = new TextBlock
        {
            Text = annotation.Text,
            Name = "Text",
            FontFamily = TextElementFontFamily,
            FontSize = annotation.GetFontSize(),
            Foreground = annotation.Color.ToBrush(),
            LineStackingStrategy = LineStackingStrategy.BlockLineHeight,
            TextAlignment = TextAlignment.Left,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Top,
            LineHeight = annotation.GetLineHeight(),
            Margin = new Thickness(padding / 2, padding / 2, padding / 2, padding / 2)
        };

        var isArrowWithText = annotation.AccessoryOrientation == AccessoryOrientation.Horizontal
                              && annotation.DocumentRotation != 180
                              && annotation.AnnotationType == AnnotationType.Arrow;

        // The same TranslateTransform is kept as the widget's RenderTransform, and
        // UpdateText(Grid) casts it back and changes it later.
        var translateTransform = new TranslateTransform();

        var widgetContainer =
            new Grid
            {
                Name = "Description", HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                RenderTransform = translateTransform
            };
        TextBlock foreground = new TextBlock
        {
            Name = "Foreground",
            FontSize = 8,
            Text = "ⓘ",
            TextAlignment = TextAlignment.Center,
            Foreground = Brushes.White,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Top,
            RenderTransformOrigin = new Point(0.5, 0.5)
        };

        TextBlock background = new TextBlock
        {
            Name = "Background",
            FontSize = 8,
            Text = "⚫",
            TextAlignment = TextAlignment.Center,
            Foreground = Colors.Primary700.ToBrush(),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Top,
            RenderTransformOrigin = new Point(0.5, 0.5)
        };
        // Background is added first, so the dot is drawn under the ⓘ glyph.
        widgetContainer.Children.Add(background);
        widgetContainer.Children.Add(foreground);
        // Visibility here follows only the description. UpdateText then narrows it to the main
        // editor when the bounds are known.
        var hasWidget = !string.IsNullOrWhiteSpace(annotation?.TextInfo?.Description);
        widgetContainer.IsHitTestVisible = hasWidget;
        widgetContainer.Visibility = hasWidget ? Visibility.Visible : Visibility.Hidden;

        widgetContainer.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

        // Matches UpdateText(TextBlock): twice the measured size plus padding. That method skips
        // arrows, but this one does not.
        if (!string.IsNullOrEmpty(annotation.Text) && !bypassUpdateBoundingBox)
        {
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Size desiredSize = textBlock.DesiredSize;
            annotation.UpdateBoundingBoxWithSize((float)(desiredSize.Width * 2 + padding),
                (float)(desiredSize.Height * 2 + padding));
        }
        else if (bypassUpdateBoundingBox)
        {
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        }
        var textFrameworkElement = new Grid();
        var textBorder = new Border
        {
            Child = textBlock,
            Name = "TextBorder",
            UseLayoutRounding = false,
            SnapsToDevicePixels = false,
            BorderBrush = annotation.ShowBorder ? annotation.Color.ToBrush() : Brushes.Transparent,
            BorderThickness = new Thickness(annotation.Thickness / annotation.Scale),
            Opacity = annotation.IsClosed ? 0.3f : 1f,
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        textFrameworkElement.Children.Add(textBorder);
        translateTransform.X = isArrowWithText
            ? -14 / annotation.Scale
            : textBlock.DesiredSize.Width;
        translateTransform.Y = -32 / annotation.Scale;
        textFrameworkElement.Children.Add(widgetContainer);

        // Arrow text gets an empty name. Other annotations take the name from
        // GetUiNameForAnnotation.
        textFrameworkElement.Name =
            annotation.AnnotationType == AnnotationType.Arrow ? string.Empty : GetUiNameForAnnotation(annotation);

        textFrameworkElement.UpdateText(annotation);

        return textFrameworkElement;
    }
    /// <summary>
    /// Only Text and Arrow annotations have widget bounds. Any other type returns null, which keeps
    /// the widget hidden in UpdateText.
    /// </summary>
    private static Rectangle? GetWidgetBoundingBox(Grid container, Grid widgetContainer,
        AnnotationViewModel annotation)
    {
        if (annotation.AnnotationType == AnnotationType.Text)
        {
            return GetWidgetBoundingBoxForText(container, widgetContainer, annotation);
        }

        if (annotation.AnnotationType == AnnotationType.Arrow)
        {
            return GetWidgetBoundingBoxForArrowWithText(widgetContainer, annotation);
        }

        return null;
    }

    /// <summary>
    /// Takes the widget's rectangle inside the text container, turns it with the container by the
    /// negative document rotation, and converts it to world position.
    /// </summary>
    private static Rectangle? GetWidgetBoundingBoxForText(
        Grid container,
        Grid widgetContainer,
        AnnotationViewModel annotation)
    {
        var origin = widgetContainer.TransformToAncestor(container).Transform(new Point(0, 0));
        var widgetBounds = new Rect(origin.X, origin.Y,
            widgetContainer.RenderSize.Width, widgetContainer.RenderSize.Height);
        var textBoundsMatrix = new Matrix();
        textBoundsMatrix.Rotate(-annotation.DocumentRotation);
        widgetBounds.Transform(textBoundsMatrix);
        var boundingBox = widgetBounds.ToAnnotationBounds();

        return annotation.ToWorldPosition(boundingBox);
    }

    /// <summary>
    /// Returns null until the widget sits under an AnnotationLayer. Only the widget's size is
    /// turned, and the result is then moved to the widget's origin in layer coordinates. The result
    /// is not converted to world position.
    /// </summary>
    private static Rectangle? GetWidgetBoundingBoxForArrowWithText(
        Grid widgetContainer,
        AnnotationViewModel annotation)
    {
        var container = widgetContainer.FindParentControl<AnnotationLayer>();
        if (container == null)
            return null;

        var origin = widgetContainer.TransformToAncestor(container).Transform(new Point(0, 0));
        var widgetBounds = new Rect(widgetContainer.RenderSize);
        var textBoundsMatrix = new Matrix();
        textBoundsMatrix.Rotate(-annotation.DocumentRotation);
        widgetBounds.Transform(textBoundsMatrix);
        widgetBounds.Offset(origin.X, origin.Y);
        var boundsAnnotation = widgetBounds.ToAnnotationBounds();

        return boundsAnnotation;
    }

    /// <summary>
    /// Reads the smart path's WKT, scales it by the document width and height, and expects a
    /// geometry collection whose first three points are two hooks and a third point used for
    /// placing the label. Any other geometry gives an empty Border.
    /// </summary>
    private static FrameworkElement GenerateEstimateDimensionText(SmartPathAnnotationViewModel annotation)
    {
        if (Wellknown.Parse(annotation.SmartPathAnnotation.GeometryWkt)
                .Scale((decimal)annotation.DocumentSize.Width, (decimal)annotation
                    .DocumentSize
                    .Height) is GeometryCollection dimensionLineGeometry)
        {
            var hook1 = dimensionLineGeometry.Geometries[0] as Geometries.Point;
            var hook2 = dimensionLineGeometry.Geometries[1] as Geometries.Point;
            var direction = new Point((double)hook2.X, (double)hook2.Y) - new Point((double)hook1.X, (double)hook1.Y);
            // A direction pointing into the left half is turned by 180 degrees so the label is
            // never upside down. Example: (-10,0) gives π, which becomes 2π, the same as 0
            // degrees.
            var angle = Math.Atan2(direction.Y, direction.X);
            if (angle is >= Math.PI / 2 or <= -Math.PI / 2)
            {
                angle += Math.PI;
            }

            Color textColor = System.Drawing.ColorTranslator.FromHtml(annotation.SmartPathAnnotation.TextColor);
            TextBlock textBlock = new TextBlock
            {
                Text = annotation.GetDimensionLength(),
                Name = "Text",
                FontFamily = TextElementFontFamily,
                FontSize = annotation.GetFontSize(),
                Foreground = textColor.ToBrush(),
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight,
                TextAlignment = TextAlignment.Left,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                LineHeight = annotation.GetLineHeight(),
                RenderTransform = new RotateTransform(angle * 180 / Math.PI),
                RenderTransformOrigin = new Point(0, 0),
                IsHitTestVisible = false
            };
            // Measured before positioning so the text's width and height can feed the position
            // calculation.
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            Geometries.Point position = GeometryHelper.CalculateDimensionLineTextPosition(hook1, hook2,
                dimensionLineGeometry.Geometries[2] as Geometries.Point,
                textBlock.DesiredSize.Width,
                textBlock.DesiredSize.Height);

            // Canvas.SetTop and SetLeft only take effect when the TextBlock is placed on a Canvas.
            // Rotation turns about the top-left corner, which is the point set here.
            Canvas.SetTop(textBlock, position.ToWindowsPoint().Y);
            Canvas.SetLeft(textBlock, position.ToWindowsPoint().X);
            return textBlock;
        }

        return new Border();
    }
}
