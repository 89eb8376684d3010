using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Client.Entities.SmartPath;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Core.ViewModels.Editor;
using LannoDor.Extensions;
using LannoDor.Helpers;
using Path = System.Windows.Shapes.Path;
using WinPoint = System.Windows.Point;
using WinSize = System.Windows.Size;
using GeometryPoint = LannoDor.Core.Helpers.Geometries.Point;

namespace LannoDor.PlatformIntegrations.Annotations;

/// <summary>
/// The entry points of the manager: the element built for each kind of markup, its text
/// accessory, and the updates of paths, takeoff items and counts on each draw.
/// </summary>
public static partial class AnnotationHelpers
{
    private const string MeasureBadgesGroup = "measureBadges";
    private const string SubElementsGroup = "subElements";

    static AnnotationHelpers()
    {
        var resources = new ResourceDictionary { Source = new Uri("/LannoDor;component/Themes/AnnotationTemplates.xaml", UriKind.Relative) };
        // The legend templates and the badge brush are looked up on the application.
        Application.Current?.Resources.MergedDictionaries.Add(resources);
        IconBadgeHyperlinkTemplate = (DataTemplate)resources[nameof(IconBadgeHyperlinkTemplate)];
        IconWarningBadgeTemplate = (DataTemplate)resources[nameof(IconWarningBadgeTemplate)];
        IconPhotoAnnotationTemplate = (DataTemplate)resources[nameof(IconPhotoAnnotationTemplate)];
        IconBadgeIssueTemplate = (DataTemplate)resources[nameof(IconBadgeIssueTemplate)];
        LightBlue = System.Windows.Media.Color.FromRgb(0x90, 0xCA, 0xF9);
        DashedStrokeDashes = FrozenDashes(LineStyle.Dashed);
        DottedStrokeDashes = FrozenDashes(LineStyle.Dotted);
        AnnotationWithThicknessOffset = new[]
        {
            AnnotationType.Square, AnnotationType.Circle, AnnotationType.Cloud, AnnotationType.Cross, AnnotationType.Checkmark, AnnotationType.Ellipse,
            AnnotationType.Rectangle, AnnotationType.Line, AnnotationType.PolyLine, AnnotationType.Polygon, AnnotationType.PolyCloud,
            AnnotationType.Marker, AnnotationType.Highlighter
        };
        TextElementFontFamily = new FontFamily("Segoe UI");
        CountSymbolsFontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Resources/Fonts/#count-symbols");
        SmartPathTextFontFamily = new FontFamily("Arial");
        ArrowWithTextPadding = 20;
        TextPadding = 10;
    }

    /// <summary>
    /// Page units to layer units: half.
    /// </summary>
    public static WinPoint ToWindowsPoint(this GeometryPoint point) => new((double)point.X * 0.5, (double)point.Y * 0.5);

    public static Client.Entities.Annotations.Point ToSuPoint(this GeometryPoint point) => new((double)point.X, (double)point.Y);

    /// <summary>
    /// The element that draws the markup, named after it.
    /// </summary>
    public static FrameworkElement ToAnnotationView(this AnnotationViewModel annotation, float scale)
    {
        if (annotation is SmartPathAnnotationViewModel smartPath)
        {
            return smartPath.ToSmartPathView(scale);
        }

        return annotation.AnnotationType switch
        {
            AnnotationType.Hyperlink => GenerateHyperlink(annotation, scale),
            AnnotationType.Photo or AnnotationType.File or AnnotationType.SelectPhoto => GeneratePhotos(annotation, scale),
            AnnotationType.Issue => GenerateIssue(annotation, scale),
            AnnotationType.Stamp => GenerateStamp(annotation, scale),
            AnnotationType.WorkflowPin => GenerateWorkflowPin(annotation),
            AnnotationType.Text or AnnotationType.TextBox or AnnotationType.TextNote or AnnotationType.BoundingBoxText => GenerateTextElement(annotation),
            _ => GeneratePath(annotation, scale)
        };
    }

    /// <summary>
    /// The label beside an arrow that has text; null for anything else.
    /// </summary>
    public static FrameworkElement ToAnnotationTextAccessory(this AnnotationViewModel annotation) =>
        annotation.AnnotationType == AnnotationType.Arrow && !string.IsNullOrEmpty(annotation.Text)
            ? GenerateTextElement(annotation, bypassUpdateBoundingBox: true)
            : null;

    private static FrameworkElement ToSmartPathView(this SmartPathAnnotationViewModel annotation, double scale)
    {
        if (annotation.SmartPathGeometry is { } geometry)
        {
            if ((SmartPathAnnotationType)geometry.DrawingToolId != SmartPathAnnotationType.Count)
            {
                return GenerateEstimateLinearWithDropPath(annotation, scale);
            }

            var count = new TextBlock { Name = annotation.GetUiNameForAnnotation(), DataContext = annotation, IsHitTestVisible = false };
            UpdateEstimateCount(count, annotation, geometry, scale);
            return count;
        }

        var markup = annotation.SmartPathAnnotation;
        switch (markup?.SmartPathAnnotationType)
        {
            case SmartPathAnnotationType.Text:
                return GenerateEstimateText(annotation, scale);
            case SmartPathAnnotationType.Callout:
                return GenerateEstimateCallout(annotation, scale);
            case SmartPathAnnotationType.Highlight:
                return GenerateEstimateHighlight(annotation, scale);
            case SmartPathAnnotationType.Legend:
                return GenerateEstimateLegend(annotation, scale);
            case SmartPathAnnotationType.Dimension:
                return GenerateEstimateDimension(annotation, scale);
            case SmartPathAnnotationType.Arrow:
            case SmartPathAnnotationType.SmartDraw_Arrow:
                return GenerateEstimateArrow(annotation, scale);
            case SmartPathAnnotationType.ArrowTextBox:
                return GenerateEstimateArrowTextBox(annotation, scale);
            case SmartPathAnnotationType.SmartDraw_Freehand:
            case SmartPathAnnotationType.SmartDraw_HighlighterFreehand:
                return GenerateEstimateFreehand(annotation, scale, markup.SmartPathAnnotationType == SmartPathAnnotationType.SmartDraw_HighlighterFreehand);
            case SmartPathAnnotationType.SmartDraw_Box:
            case SmartPathAnnotationType.SmartDraw_BoxFill:
                return annotation.BoundingBox is { } box
                    ? GenerateDynamicTextBox(annotation, scale, new Rect(box.Left, box.Top, box.Width, box.Height))
                    : CollapsedPlaceholder(annotation);
            case SmartPathAnnotationType.Cloud:
                var cloud = new Path { Name = annotation.GetUiNameForAnnotation(), DataContext = annotation, Stretch = Stretch.Fill, IsHitTestVisible = false };
                UpdateAnnotationPath(cloud, null, annotation, markup, true, scale);
                return cloud;
            case SmartPathAnnotationType.StickyNote:
            case SmartPathAnnotationType.Comment:
            case SmartPathAnnotationType.NoteMarker_Info:
            case SmartPathAnnotationType.NoteMarker_Warning:
            case SmartPathAnnotationType.NoteMarker_Question:
                return GenerateEstimateNoteMarker(annotation, scale);
            default:
                return CollapsedPlaceholder(annotation);
        }
    }

    /// <summary>
    /// Rebuilds a markup's path for the current scale and style, with its measure tips drawn apart
    /// from the shaft and its measure badges.
    /// </summary>
    public static void UpdatePath(Path path, IAnnotationManager annotationManager, AnnotationViewModel annotation, bool updatePath, double scale)
    {
        if (GeneratePath(annotation, scale) is not Path generated)
        {
            return;
        }

        PathGeometry tips = null;
        if (annotation.IsMeasureWithArrows && annotation.CanBeDrawn)
        {
            // The tips are split off before the geometry is frozen.
            var geometry = GeneratePoly(annotation, updatePath);
            tips = geometry.SplitOffMeasureTips();
            geometry.Freeze();
            generated.Data = geometry;
        }

        path.Data = generated.Data;
        path.Stretch = generated.Stretch;
        path.Stroke = generated.Stroke;
        path.Fill = generated.Fill;
        path.StrokeThickness = generated.StrokeThickness;
        path.Opacity = generated.Opacity;
        path.StrokeLineJoin = generated.StrokeLineJoin;
        path.StrokeMiterLimit = generated.StrokeMiterLimit;
        path.StrokeDashArray = generated.StrokeDashArray;
        path.StrokeDashCap = generated.StrokeDashCap;
        path.StrokeStartLineCap = generated.StrokeStartLineCap;
        path.StrokeEndLineCap = generated.StrokeEndLineCap;
        path.Width = generated.Width;
        path.Height = generated.Height;
        path.MinWidth = generated.MinWidth;
        path.MinHeight = generated.MinHeight;
        path.DataContext = annotation;
        path.PlaceElementInCanvas(annotation);

        path.UpdateMeasureTips(annotationManager, annotation, tips, path.StrokeThickness, path.Opacity);

        if (annotation.HasMeasureBadges)
        {
            annotationManager.SetAnnotationSubElements(annotation.Id, MeasureBadgesGroup, annotation.GenerateMeasureBadges(updatePath).Cast<object>().ToArray());
            annotationManager.DrawAnnotationSubElements(annotation.Id, MeasureBadgesGroup, annotation.IsVisible);
        }
    }

    /// <summary>
    /// Restyles a takeoff markup drawn as a path for the scale; a dimension also gets its length
    /// text.
    /// </summary>
    public static void UpdateAnnotationPath(Path path, IAnnotationManager annotationManager, SmartPathAnnotationViewModel annotation,
        SmartPathAnnotation smartPath, bool updatePath, double scale)
    {
        if (smartPath == null || UpdateSmartPath3Stroke(path, annotation, scale, smartPath.SmartPathAnnotationType, smartPath.LineColor))
        {
            return;
        }

        switch (smartPath.SmartPathAnnotationType)
        {
            case SmartPathAnnotationType.Cloud:
                var cloud = GenerateScallopedCloudPath(annotation, scale);
                if (cloud != null)
                {
                    // The scallops are built in page units.
                    cloud.Transform = new ScaleTransform(0.5, 0.5);
                    cloud.Freeze();
                }

                path.Data = cloud;
                path.Stroke = System.Drawing.ColorTranslator.FromHtml(smartPath.LineColor).ToBrush();
                path.Fill = ToFillBrush(smartPath.FillColor, 0.5);
                path.StrokeThickness = annotation.GetArrowStrokeThickness(scale) * 0.5;
                PlaceSmartPathPathInCanvas(path);
                break;
            case SmartPathAnnotationType.Dimension:
                CopyPath(path, GenerateEstimateDimension(annotation, scale));
                if (annotationManager != null)
                {
                    annotationManager.SetAnnotationSubElements(annotation.Id, SubElementsGroup, GenerateEstimateDimensionText(annotation));
                    annotationManager.DrawAnnotationSubElements(annotation.Id, SubElementsGroup, annotation.IsVisible);
                }

                break;
            case SmartPathAnnotationType.Arrow:
                CopyPath(path, GenerateEstimateArrow(annotation, scale));
                break;
        }
    }

    /// <summary>
    /// Rebuilds a linear takeoff's run for the scale, with its drop symbols.
    /// </summary>
    public static void UpdateGeometryPath(Path path, IAnnotationManager annotationManager, SmartPathAnnotationViewModel annotation,
        SmartPathGeometry geometry, bool updatePath, double scale)
    {
        CopyPath(path, GenerateEstimateLinearWithDropPath(annotation, scale));
        annotationManager.SetAnnotationSubElements(annotation.Id, SubElementsGroup, GenerateEstimateLinearDrops(annotation, scale).Cast<object>().ToArray());
        annotationManager.DrawAnnotationSubElements(annotation.Id, SubElementsGroup, annotation.IsVisible);
    }

    /// <summary>
    /// Sizes a takeoff count's symbol for the scale and centres it on its point.
    /// </summary>
    public static void UpdateEstimateCount(TextBlock textBlock, SmartPathAnnotationViewModel annotation, SmartPathGeometry geometry, double scale)
    {
        if (geometry == null || annotation.BoundingBox is not { } box)
        {
            return;
        }

        textBlock.Text = TakeoffHelpers.GetGlyph(geometry.SymbolTypeUnicode, geometry.DrawingToolId);
        textBlock.FontFamily = CountSymbolsFontFamily;
        textBlock.Foreground = System.Drawing.ColorTranslator.FromHtml(geometry.LineColor).ToBrush();
        textBlock.FontSize = geometry.SymbolTypeSizeId == 4
            ? Math.Max(1, annotation.GetCountSymbolCustomSize() * .5f)
            : TakeoffHelpers.GetGlyphFontSize(geometry.SymbolTypeSizeId) * Math.Min(1.6 / scale, 4);
        textBlock.Measure(new WinSize(double.PositiveInfinity, double.PositiveInfinity));
        var center = box.Center().ToWindowsPoint();
        var size = textBlock.DesiredSize;
        Canvas.SetLeft(textBlock, center.X - size.Width / 2);
        Canvas.SetTop(textBlock, center.Y - size.Height / 2);
        annotation.RenderBoundingBox = new Rect(center.X - size.Width / 2, center.Y - size.Height / 2, size.Width, size.Height).ToAnnotationBounds();
    }

    /// <summary>
    /// Takes the geometry, stroke and place of a freshly built path.
    /// </summary>
    private static void CopyPath(Path path, FrameworkElement built)
    {
        if (built is not Path source)
        {
            return;
        }

        path.Data = source.Data;
        path.Stretch = source.Stretch;
        path.Stroke = source.Stroke;
        path.StrokeThickness = source.StrokeThickness;
        path.Visibility = source.Visibility;
        Canvas.SetLeft(path, Canvas.GetLeft(source));
        Canvas.SetTop(path, Canvas.GetTop(source));
    }
}
