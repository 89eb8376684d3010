/*
 * Builds and refreshes the WPF elements that draw annotations on a page layer. ToAnnotationView
 * and ToSmartPathView choose a generator by annotation type, while the Update methods restyle an
 * element already on the canvas, mostly by building a fresh element and copying its geometry,
 * stroke and position onto the existing one so the canvas keeps the same object. Page coordinates
 * are halved into layer coordinates, and sizes meant to look constant on screen are divided by the
 * current scale. The static constructor merges a template dictionary into the application
 * resources and prepares the shared templates, frozen dash arrays and fonts the methods read.
 * Measure-line arrow tips are drawn as a separate path tied to their shaft through a weak table
 * and registered with the annotation manager under a named sub-element group.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;
using Color = LannoDor.Client.Entities.Annotations.Color;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Helpers;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Extensions;
using LannoDor.Client.Entities.SmartPath;
using LannoDor.Core.ViewModels.Editor;
using LannoDor.Helpers;
using WinPoint = System.Windows.Point;
using WinSize = System.Windows.Size;
using GeometryPoint = LannoDor.Core.Helpers.Geometries.Point;

namespace LannoDor.PlatformIntegrations.Annotations
{
    public static partial class AnnotationHelpers
    {
        /// <summary>
        /// Radius of one cloud scallop before scaling: it is multiplied by the annotation's
        /// thickness and divided by its InitialScale, so thickness 2 at InitialScale 1 gives a
        /// 60-unit hoop, and UpdateHyperlink reuses the same product as the text padding inside the
        /// cloud.
        /// </summary>
        private const double BaseCloudHoopRadius = 30;

        public const float HyperlinkCloudPaddingForText = 64;

        /// <summary>
        /// Divided by the annotation's InitialScale in UpdateHyperlink, so InitialScale 2 gives a
        /// 50-point label.
        /// </summary>
        public const float HyperlinkCloudFontSize = 100;
        /// <summary>
        /// Alpha for the hyperlink cloud's fill only; its outline is drawn at full alpha.
        /// </summary>
        public const float HyperlinkCloudAlpha = 0.4f;
        public const float FillOpacity = 0.3f;
        /// <summary>
        /// Divided by the view scale and truncated to an int in UpdatePhotos: scale 2 gives a
        /// 30-unit square, scale 0.5 gives 120.
        /// </summary>
        public const int PictureSide = 60;
        public const float HighlighterAlpha = 0.5f;

        /// <summary>
        /// Alpha of a count shape's fill, which takes its color from the annotation's group.
        /// </summary>
        public const float CountAlpha = 0.35f;
        /// <summary>
        /// Opacity of the whole photo or hyperlink grid when the annotation is closed; open ones
        /// use 1.
        /// </summary>
        public const float ClosedAlpha = 0.3f;

        public const double HighlighterThickness = 75;
        /// <summary>
        /// Set in the static constructor from the dictionary entries whose keys equal these field
        /// names.
        /// </summary>
        private static readonly DataTemplate IconBadgeHyperlinkTemplate;
        private static readonly DataTemplate IconWarningBadgeTemplate;
        private static readonly DataTemplate IconPhotoAnnotationTemplate;
        private static readonly System.Windows.Media.Color LightBlue;

        /// <summary>
        /// Narrows the annotation's bounding box to floats and passes its thickness and
        /// InitialScale on, so the scallop size follows the annotation rather than the current view
        /// scale.
        /// </summary>
        private static Geometry GenerateCloudPath(this AnnotationViewModel annotation)
        {
            return GenerateCloudPath(
                (float)annotation.BoundingBox.Left, 
                (float)annotation.BoundingBox.Top,
                (float)annotation.BoundingBox.Width, 
                (float)annotation.BoundingBox.Height, 
                annotation.Thickness,
                annotation.InitialScale);
        }

        /// <summary>
        /// Built once and frozen in the static constructor; GetWpfDashPattern hands out these same
        /// instances so ApplyLineStyle can compare dash arrays by reference.
        /// </summary>
        private static readonly DoubleCollection DashedStrokeDashes;
        private static readonly DoubleCollection DottedStrokeDashes;

        /// <summary>
        /// Group key under which a shaft's arrow-tip path is registered with the annotation
        /// manager.
        /// </summary>
        private const string MeasureTipsGroup = "measureTips";

        /// <summary>
        /// Maps a measure shaft path to its separate arrow-tip path; the weak keys let an entry go
        /// away once the shaft path is collected, without this table keeping it alive.
        /// </summary>
        private static readonly ConditionalWeakTable<Path, Path> MeasureTipPaths = new();

        /// <summary>
        /// Hoop radius is thickness × 30 ÷ InitialScale, so thickness 1 at InitialScale 3 gives 10.
        /// </summary>
        private static Geometry GenerateCloudPath(float boundLeft, float boundTop, float boundWidth, float boundHeight, float thickness, float initialScale)
        {
            return GenerateCloudPathWithRadius(boundLeft, boundTop, boundWidth, boundHeight, thickness * BaseCloudHoopRadius / initialScale);
        }

        /// <summary>
        /// Traces a scalloped outline clockwise, starting at (0, radius): a quarter-circle corner,
        /// a row of hoops along the top, then the same for right, bottom and left. The points are
        /// relative to the box's own origin, so only the width and height shape the result.
        /// </summary>
        private static Geometry GenerateCloudPathWithRadius(float boundLeft, float boundTop, float boundWidth, float boundHeight, double splitValue)
        {
            var bounds = new System.Drawing.RectangleF(boundLeft, boundTop, boundWidth, boundHeight);
            // The shorter side caps the hoop radius, because each corner arc takes one radius from
            // both of its sides.
            var limit = Math.Min(bounds.Width, bounds.Height);
            double topSplit = 0;
            double rightSplit = 0;
            PathSegmentCollection collection = new PathSegmentCollection();
            var newSplitValue = splitValue;
            // With zero or negative width or height no segments are added and only the start point
            // is passed on.
            if (limit > 0)
            {
                // A radius larger than half the shorter side is clamped: a 40×200 box with radius
                // 30 gets radius 20, so the two corners on the short side meet in the middle.
                if (2 * newSplitValue >= limit)
                    newSplitValue = limit / 2;
                // Fits a whole number of hoops into the straight part of the top edge. Width 200,
                // radius 30: 140 remains, 140 ÷ 60 rounds to 2 hoops, so each hoop gets radius 140
                // ÷ 4 = 35. At least one hoop is kept even when the ratio rounds to 0.
                if (2 * newSplitValue < bounds.Width)
                    topSplit = (bounds.Width - 2 * newSplitValue) / (2 * Math.Max((float)Math.Round((bounds.Width - 2 * newSplitValue) / (2 * newSplitValue)), 1));
                // Same fit for the vertical sides; when twice the radius reaches the height,
                // rightSplit stays 0 and the sides get no hoops.
                if (2 * newSplitValue < bounds.Height)
                    rightSplit = (bounds.Height - 2 * newSplitValue) / (2 * Math.Max((float)Math.Round((bounds.Height - 2 * newSplitValue) / (2 * newSplitValue)), 1));
                var w = bounds.Width;
                var h = bounds.Height;
                // Corner arcs use the clamped radius; each side row starts where its preceding
                // corner arc ends.
                AddArc(collection, new Point(newSplitValue, 0), new Size(newSplitValue, newSplitValue), 0, true);
                // The top row runs from x = radius up to w − radius; with the 200-wide example it
                // adds arcs ending at x 100 and 170, then the next corner arc starts from 170.
                CreateTopSegment(collection, new Point(newSplitValue, 0), w - newSplitValue, topSplit);
                AddArc(collection, new Point(w, newSplitValue), new Size(newSplitValue, newSplitValue), 0, true);
                CreateRightSegment(collection, new Point(w, newSplitValue), h - newSplitValue, rightSplit);
                AddArc(collection, new Point(w - newSplitValue, h), new Size(newSplitValue, newSplitValue), 0, true);
                // The bottom reuses the top's hoop radius and the left reuses the right's, so
                // opposite edges carry matching scallops.
                CreateBottomSegment(collection, new Point(w - newSplitValue, h), newSplitValue, topSplit);
                AddArc(collection, new Point(0, h - newSplitValue), new Size(newSplitValue, newSplitValue), 0, true);
                CreateLeftSegment(collection, new Point(0, h - newSplitValue), newSplitValue, rightSplit);
            }

            // The figure starts at (0, radius), which is where the left row and its last arc end,
            // so the outline meets itself.
            return Annotations.AnnotationHelpers.ToSimplePathGeometry(collection, new Point(0, newSplitValue), true, FillRule.Nonzero);
        }

        /// <summary>
        /// Walks endPoint one hoop diameter at a time and adds an arc to each new point while the
        /// point before the step is still inside the limit. With splitValue 0 no arcs are added and
        /// the following corner arc begins from the previous end point.
        /// </summary>
        private static void CreateArcs(PathSegmentCollection collection, Point endPoint, double splitValue, double angle, Func<Point, bool> isInsideBounds, Increment increment)
        {
            if (splitValue > 0)
            {
                double sv = splitValue;
                while (isInsideBounds(endPoint))
                {
                    increment(ref endPoint, sv * 2);
                    // The arcs have equal radii, so the angle argument does not change their
                    // shape.
                    AddArc(collection, endPoint, new Size(sv, sv), angle, false);
                }
            }
        }
        /// <summary>
        /// Steps right along the top edge while x is below the limit.
        /// </summary>
        private static void CreateTopSegment(PathSegmentCollection collection, Point startPoint, double limit, double splitValue)
        {
            CreateArcs(collection, startPoint, splitValue, 180, p => p.X < limit, (ref Point p, double l) => p.X += l);
        }

        /// <summary>
        /// Steps down the right edge while y is below the limit.
        /// </summary>
        private static void CreateRightSegment(PathSegmentCollection collection, Point startPoint, double limit, double splitValue)
        {
            CreateArcs(collection, startPoint, splitValue, -90, p => p.Y < limit, (ref Point p, double l) => p.Y += l);
        }

        /// <summary>
        /// Steps left along the bottom edge while x is above the limit.
        /// </summary>
        private static void CreateBottomSegment(PathSegmentCollection collection, Point startPoint, double limit, double splitValue)
        {
            CreateArcs(collection, startPoint, splitValue, 0, p => p.X > limit, (ref Point p, double l) => p.X -= l);
        }

        /// <summary>
        /// Steps up the left edge while y is above the limit, ending back at the figure's start
        /// point.
        /// </summary>
        private static void CreateLeftSegment(PathSegmentCollection collection, Point startPoint, double limit, double splitValue)
        {
            CreateArcs(collection, startPoint, splitValue, 90, p => p.Y > limit, (ref Point p, double l) => p.Y -= l);
        }

        /// <summary>
        /// Filled in the static constructor with the shape and line annotation types listed there.
        /// </summary>
        private static readonly AnnotationType[] AnnotationWithThicknessOffset;

        /// <summary>
        /// Registered on this helper type with a default of false when the type is first
        /// initialised.
        /// </summary>
        private static readonly System.Windows.DependencyProperty IsMeasureTipProperty = System.Windows.DependencyProperty.Register(
            "IsMeasureTip",
            typeof(bool),
            typeof(AnnotationHelpers),
            new PropertyMetadata(false));
        private static readonly DataTemplate IconBadgeIssueTemplate;

        /// <summary>
        /// Half scale between page units and layer units, the same factor ToWindowsPoint applies.
        /// </summary>
        private const double WindowsDocumentScale = 0.5;
        public const float MeasureFontSize = 15;
        public const float BadgeSize = 25;
        private static readonly FontFamily TextElementFontFamily;
        private static readonly FontFamily CountSymbolsFontFamily;
        private static readonly FontFamily SmartPathTextFontFamily;
        private static readonly double ArrowWithTextPadding;
        private static readonly double TextPadding;
        private const double WorkflowPinScreenScale = 1.3636363636363635;

        /// <summary>
        /// Compares packed integer values, so it is true only for exact matches of Black, Blue, Red
        /// or Green; any other color, however close, gives false.
        /// </summary>
        private static bool UseWhiteColor(this Color color)
        {
            var current = color.ToInt();
            return current == Color.Black.ToInt()
                   || current == Color.Blue.ToInt()
                   || current == Color.Red.ToInt()
                   || current == Color.Green.ToInt();
        }

        /// <summary>
        /// Returns the grid with the picture annotation badge sorted with the number of photos,
        /// it is for photos in our annotation database that we have to display on the view
        /// </summary>
        /// <param name="grid">Our **Grid Layout**</param>
        /// <param name="annotation">Our photo **annotate**</param>
        /// <param name="scale">**Double** to set the scale of the photo annotation</param>
        public static FrameworkElement UpdatePhotos(this Grid grid, AnnotationViewModel annotation, double scale)
        {
            // 1. Initial setup of size and position
            var newTopLeftPoint = annotation.CanBeDrawn ? annotation.GetFirstPoint() : new Client.Entities.Annotations.Point(-10000, -10000);
            // An annotation that cannot be drawn gets side 0 and a top-left point far off the page
            // at (-10000, -10000), so its grid has no size and its RenderBoundingBox sits out of
            // view.
            var itemSide = annotation.CanBeDrawn ? (int)(PictureSide / scale) : 0;

            grid.Width = itemSide;
            grid.Height = itemSide;

            // 2. Foundational layout components (Template root sizes)
            var contentControl = grid.Children.OfType<ContentControl>().FirstOrDefault();

            // Expects the grid to hold a ContentControl, the photo icon host, sized to the same
            // square as the grid.
            contentControl.Width = itemSide;
            contentControl.Height = itemSide;

            // Finds the first Canvas down the icon's first-child chain; the two icon paths are
            // then looked up by name inside it, and all three can be null if the template has not
            // built its visual tree yet.
            var innerCanvas = RecursiveVisualChildFinder<Canvas>(contentControl.Content as DependencyObject) as Canvas;
            var canvas = innerCanvas?.FindChildControl<Path>("PathGreen");
            var whitePath = innerCanvas?.FindChildControl<Path>("PathWhite");
            
            // 3. Adjust the icon paths for rotation
            var rotation = annotation.DocumentRotation;
            // Offsets the icon paths per document rotation. Despite their names, topPoint is
            // applied as Left and leftPoint as Top: rotation 0 gives (8, 10.5), 90 gives (14.5,
            // 10.5), 180 gives (14.5, 17) and 270 gives (8, 17); any other rotation keeps the
            // rotation-0 values.
            if (canvas != null)
            {
                var topPoint = 8f;
                var leftPoint = 10.5f;
                if (rotation == 90)
                {
                    topPoint = 14.5f;
                }

                if (rotation == 180)
                {
                    topPoint = 14.5f;
                    leftPoint = 17f;
                }

                if (rotation == 270)
                {
                    leftPoint = 17f;
                }
                
                Canvas.SetLeft(canvas, topPoint);
                Canvas.SetTop(canvas, leftPoint);
                
                Canvas.SetLeft(whitePath, topPoint);
                Canvas.SetTop(whitePath, leftPoint);
            }
            
            // 4. Configure the Badge position and border again
            var margin = itemSide * 0.33333f;
            // The count badge is a square Border one third of the icon side, so a 30-unit icon
            // gets a badge of about 10; the grid is expected to hold one.
            var border = grid.Children.OfType<Border>().FirstOrDefault();

            border.HorizontalAlignment = HorizontalAlignment.Left;
            border.VerticalAlignment = VerticalAlignment.Top;
            border.Width = margin;
            border.Height = margin;
            // Radius and border width are divided by scale so they keep their look on screen; at
            // scale 2 the radius is 10, which rounds a 10-unit badge fully.
            border.CornerRadius = new CornerRadius(20 / scale);
            // The border and fill use the same application resource brush, so the badge reads as
            // one solid color.
            border.BorderBrush = (Brush)Application.Current.Resources["Primary_700Brush"];
            border.BorderThickness = new Thickness(2 / scale);
            border.Background = (Brush)Application.Current.Resources["Primary_700Brush"];
            
            // Pick up the badge's inner Path
            var pathText = border.Child as Path;
            
            // 5. Count logic, geometry and badge visibility
            var count = annotation.Photos?.Count() ?? 0;
            // A null photo list counts as zero, and a zero count collapses the badge instead of
            // showing "0".
            var hasPhotos = count > 0;
            border.Visibility = hasPhotos ? Visibility.Visible : Visibility.Collapsed;

            if (hasPhotos)
            {
                // The count is turned into outline geometry at 11 ÷ scale points, drawn at the
                // origin so the path's centring places it in the badge.
                var textGeom = new FormattedText(
                        count.ToString(),
                        CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight,
                        new Typeface(new FontFamily(), FontStyles.Normal, FontWeights.Normal, FontStretches.Condensed),
                        11 / scale,
                        Brushes.White,
                        grid.GetPixelsPerDip())
                    .BuildGeometry(new Point(0, 0));

                // The badge's child is expected to be a Path; its geometry is only replaced when
                // there are photos, and a collapsed badge keeps whatever it last showed.
                pathText.Data = textGeom;

                pathText.StrokeThickness = 1 / scale;
                pathText.Stroke = Brushes.Transparent;
                pathText.Fill = Brushes.White;
            }

            // 6. Alignment and sizes of the BaseLayoutGrid path
            var rect = Client.Entities.Annotations.Rectangle.FromPointAndSize(newTopLeftPoint, new Client.Entities.Annotations.Size(itemSide * 2, itemSide * 2));
            // The render box is twice the on-screen side, matching the halving between page and
            // layer units; UpdateHyperlink halves RenderBoundingBox again when it sizes its grid.
            annotation.RenderBoundingBox = rect;
            
            pathText.HorizontalAlignment = HorizontalAlignment.Center;
            pathText.VerticalAlignment = VerticalAlignment.Center;
            pathText.MinWidth = 1;
            pathText.MinHeight = 1;

            // 7. Rotate the badge according to the document rotation and offset it to the top-left corner.
            border.LayoutTransform = new RotateTransform(-annotation.DocumentRotation);

            // Moves the counter-rotated badge to a corner of the icon. With side 30 and badge 10:
            // rotation 0 shifts (20, 0), 90 shifts (0, −5), 270 shifts (15, 20) and 180 shifts
            // (−5, 15). Other rotations leave the previous RenderTransform in place.
            if (annotation.DocumentRotation == 0)
            {
                border.RenderTransform = new TranslateTransform(itemSide - margin, 0);
            }

            if (annotation.DocumentRotation == 90)
            {
                border.RenderTransform = new TranslateTransform(0, -margin / 2);
            }

            if (annotation.DocumentRotation == 270)
            {
                border.RenderTransform = new TranslateTransform(itemSide / 2, margin * 2);
            }
            if (annotation.DocumentRotation == 180)
            {
                border.RenderTransform = new TranslateTransform(-margin/2, itemSide / 2);
            }
            
            // Fades the whole icon, badge included, to ClosedAlpha when the annotation is closed.
            grid.Opacity = annotation.IsClosed ? ClosedAlpha : 1;
            grid.PlaceElementInCanvas(annotation);

            return grid;
        }


        /// <summary>
        /// Recursively search for a specific child control of a dependency object.
        /// </summary>
        /// <typeparam name="T">the type of the child control we are looking for.</typeparam>
        /// <param name="rootObject">the visual object parent you are interested in.</param>
        /// <returns>the child of rootObject, if any.</returns>
        private static DependencyObject RecursiveVisualChildFinder<T>(DependencyObject rootObject)
        {
            // Follows only child 0 at each level, so a match in a later sibling is never found.
            try
            {
                var child = VisualTreeHelper.GetChild(rootObject, 0);
                if (child == null)
                {
                    return null;
                }
                // Compares the exact runtime type, so a subclass of T does not match and the
                // search goes on below it. A node without children makes GetChild throw, which the
                // catch turns into null.
                return child.GetType() == typeof(T) ? child : RecursiveVisualChildFinder<T>(child);
            }
            catch
            {
                return null;
            }
        }

        public static FrameworkElement UpdateHyperlink(this Grid grid, AnnotationViewModel annotation, double scale)
        {
            // Same value as the cloud's hoop radius, used as padding so the label sits inside the
            // scallops; thickness 2 at InitialScale 1 gives 60 on every side.
            var borderThickness = annotation.Thickness * BaseCloudHoopRadius / annotation.InitialScale;
            // A missing HyperlinkInfo means text mode, with the cloud drawn and the label shown.
            var iconMode = annotation.HyperlinkInfo?.IconMode ?? false;
            var text = annotation.Text == null ? string.Empty : annotation.Text;

            // RenderBoundingBox is kept at twice the layer size, so halving it gives the grid's
            // size on the canvas.
            grid.Width = annotation.RenderBoundingBox.Width / 2;
            grid.Height = annotation.RenderBoundingBox.Height / 2;

            // Reuses the grid's first Path when there is one; otherwise GetHyperlinkPath supplies
            // a path for this annotation and scale.
            var path = grid.Children.OfType<Path>().FirstOrDefault()
                       ?? GetHyperlinkPath(annotation, scale);

            // Filling and strokes with annotation settings
            var cloudColor = annotation.Color;
            // One color serves fill and stroke; only the fill takes the 0.4 alpha.
            path.Fill = cloudColor.ToBrush(HyperlinkCloudAlpha);
            path.Stroke = cloudColor.ToBrush(1);
            // Stroke width is divided by the view scale so the outline keeps the same on-screen
            // width while zooming.
            path.StrokeThickness = annotation.Thickness / scale;
            
            var viewbox = grid.Children.OfType<Viewbox>().FirstOrDefault();
            var viewportTextElement = (viewbox.Child as TextBlock);
            viewportTextElement.Padding = new Thickness(borderThickness, borderThickness, borderThickness, borderThickness);

            var iconElement = grid.Children.OfType<ContentControl>().FirstOrDefault();
 
            // A link that can navigate shows the hyperlink badge; one that cannot shows the
            // warning badge.
            var icon = annotation.CanNavigate
                ? IconBadgeHyperlinkTemplate
                : IconWarningBadgeTemplate; 

            // The icon is 30 screen units in icon mode and 20 as a corner badge, divided by scale
            // to stay that size while zooming.
            var pixelSize = iconMode ? 30 : 20;

            if (iconElement != null)
            {
                iconElement.ContentTemplate = icon;
                iconElement.Height = pixelSize / scale;
                iconElement.Width = pixelSize / scale;
                SetBadgeRenderTransform(annotation, scale, iconElement);
            }

            var brush = cloudColor.ToBrush(1);
            viewportTextElement.Visibility = iconMode ? Visibility.Collapsed : Visibility.Visible;
            
            // At 90 or 270 degrees the label is turned sideways by its counter-rotation, so its
            // width is taken from the box's height.
            var isSideways = annotation.DocumentRotation == 90 || annotation.DocumentRotation == 270;
            var width = !isSideways ? annotation.RenderBoundingBox.Width : annotation.RenderBoundingBox.Height;
            viewportTextElement.Width = width;
            viewportTextElement.Foreground = brush;
            // Font size follows InitialScale rather than the view scale, so the label scales with
            // the page like the cloud.
            viewportTextElement.FontSize = HyperlinkCloudFontSize / annotation.InitialScale;
            viewportTextElement.Text = text;
          
            iconElement.HorizontalAlignment = iconMode ? HorizontalAlignment.Center : HorizontalAlignment.Right;
            iconElement.VerticalAlignment = iconMode ? VerticalAlignment.Center : VerticalAlignment.Top;
            
            // Icon mode draws no cloud: the geometry is emptied, the label collapsed, and the icon
            // centred instead of placed at the top right.
            if (!iconMode)
            {
                path.Data = annotation.GenerateCloudPath();
            }
            else
            {
                path.Data = System.Windows.Media.Geometry.Empty;
            }
            
            // Counter-rotates the label by the document rotation.
            viewportTextElement.LayoutTransform = new RotateTransform(-annotation.DocumentRotation);
            grid.Opacity = annotation.IsClosed ? ClosedAlpha : 1;
            grid.PlaceElementInCanvas(annotation);

            return grid;
        }

        public static FrameworkElement UpdateCountElement(this Path path, AnnotationViewModel annotation)
        {
            var rect = annotation.BoundingBox.ToWindowsRect();
            // Only the Square count type gets a square; every other type gets a circle.
            path.Data = annotation.CountInfo.Type == Client.Entities.Annotations.CountType.Square
                ? GenerateSquare()
                : GenerateCircle();
            // The fill comes from the annotation's group color at CountAlpha, so counts in one
            // group share a color.
            path.Fill = annotation.Group.GroupColor.ToBrush(CountAlpha);
            // The path created in ToAnnotationView uses Stretch.Fill, so the symbol stretches to
            // this box's width and height.
            path.Width = rect.Width;
            path.Height = rect.Height;
            Canvas.SetLeft(path, rect.X);
            Canvas.SetTop(path, rect.Y);
            
            return path;
        }

        /// <summary>
        /// A single open figure from the top-left to the bottom-right point whose segment is not
        /// stroked, so it draws nothing itself.
        /// </summary>
        private static System.Windows.Media.PathFigure GetStabilisationLine(AnnotationViewModel annotation)
        {
            var lineSegment = new System.Windows.Media.LineSegment[]{
                new System.Windows.Media.LineSegment(
                    annotation.BottomRightPoint.ToWindowsPoint(), 
                    false
                    )
                };
            return new System.Windows.Media.PathFigure(
                annotation.TopLeftPoint.ToWindowsPoint(),
                lineSegment,
                false
                );
        }

        /// <summary>
        /// Converts the library's dash lengths to doubles and freezes the collection so one
        /// instance can be shared by many paths.
        /// </summary>
        private static DoubleCollection FrozenDashes(LineStyle style)
        {
            var dashes = new DoubleCollection(LineStyleRules.GetDashPattern(style).Dashes.Select(l => (double)l));
            dashes.Freeze();
            return dashes;
        }

        /// <summary>
        /// Maps lib-domain geometry and style flags to the WPF-native types.
        /// Solids read as <see cref="PenLineCap.Round"/> with no dash array;
        /// dashes use <see cref="PenLineCap.Flat"/> caps; dots use
        /// <see cref="PenLineCap.Round"/> caps.
        /// </summary>
        private static (DoubleCollection Dashes, PenLineCap Cap) GetWpfDashPattern(LineStyle style)
        {
            // Only the pattern's solidity and cap kind are read; every non-solid style maps to one
            // of the two shared arrays.
            var pattern = LineStyleRules.GetDashPattern(style);
            if (pattern.IsSolid)
            {
                return (null, PenLineCap.Round);
            }

            // A round cap kind selects the dotted array with round caps; any other cap kind
            // selects the dashed array with flat caps.
            return pattern.Cap == LineCapKind.Round
                ? (DottedStrokeDashes, PenLineCap.Round)
                : (DashedStrokeDashes, PenLineCap.Flat);
        }

        /// <summary>
        /// Applies the current <see cref="AnnotationViewModel.LineStyle"/> to <paramref name="path"/>'s
        /// stroke. No-op for annotation types that take no line style.
        /// </summary>
        private static void ApplyLineStyle(this Path path, AnnotationViewModel annotation)
        {
            if (!LineStyleRules.TakesLineStyle(annotation.AnnotationType))
            {
                return;
            }

            // The reference check holds because GetWpfDashPattern returns the shared frozen arrays
            // or null; a path holding a different collection with the same values is still
            // reassigned once.
            var(dashes, cap) = GetWpfDashPattern(annotation.LineStyle);
            // Only assign when different, so unchanged values don't invalidate the shape again.
            if (!ReferenceEquals(path.StrokeDashArray, dashes))
            {
                path.StrokeDashArray = dashes;
            }

            // Dash caps and both line ends take the same cap, so round dots also get round ends
            // and dashed lines get flat ones.
            if (path.StrokeDashCap != cap)
            {
                path.StrokeDashCap = cap;
            }

            if (path.StrokeStartLineCap != cap)
            {
                path.StrokeStartLineCap = cap;
            }

            if (path.StrokeEndLineCap != cap)
            {
                path.StrokeEndLineCap = cap;
            }
        }

        /// <summary>
        /// Whether the annotation's geometry will pick up a non-solid
        /// <see cref="Shape.StrokeDashArray"/> after <see cref="ApplyLineStyle"/>.
        /// </summary>
        private static bool HasDashedLineStyle(AnnotationViewModel annotation)
        {
            // Applies the same two checks ApplyLineStyle relies on, so it agrees with what that
            // method would set.
            return LineStyleRules.TakesLineStyle(annotation.AnnotationType)
                && !LineStyleRules.GetDashPattern(annotation.LineStyle).IsSolid;
        }

        /// <summary>
        /// Build, freeze and attach an arrow-tip path under <paramref name="path"/>, or remove it
        /// when <paramref name="tips"/> is null.
        /// </summary>
        private static void UpdateMeasureTips(this Path path, IAnnotationManager annotationManager, AnnotationViewModel annotation, System.Windows.Media.PathGeometry tips, double thickness, double opacity)
        {
            // With no tips, any tip path recorded for this shaft is removed from its panel and the
            // table, the shaft's clip is dropped, and the group is registered with no elements.
            // When nothing was recorded, nothing changes.
            if (tips == null)
            {
                if (MeasureTipPaths.TryGetValue(path, out var oldTip))
                {
                    MeasureTipPaths.Remove(path);
                    path.Clip = null;
                    (oldTip.Parent as Panel)?.Children.Remove(oldTip);
                    annotationManager.SetAnnotationSubElements(annotation.Id, MeasureTipsGroup);
                }
                return;
            }

            // The tip geometry becomes read-only here, so the caller cannot change it afterwards.
            tips.Freeze();

            // Copies the shaft's stretch, stroke, joins and transform so the tips line up with it,
            // but always uses round caps; they ignore hit testing so clicks reach the shaft
            // underneath.
            var tipPath = new Path
                          {
                              Data = tips,
                              Stretch = path.Stretch,
                              Stroke = path.Stroke,
                              StrokeThickness = thickness,
                              StrokeLineJoin = path.StrokeLineJoin,
                              StrokeMiterLimit = path.StrokeMiterLimit,
                              StrokeDashCap = PenLineCap.Round,
                              StrokeStartLineCap = PenLineCap.Round,
                              StrokeEndLineCap = PenLineCap.Round,
                              Opacity = opacity,
                              RenderTransform = path.RenderTransform,
                              IsHitTestVisible = false,
                              UseLayoutRounding = false,
                              SnapsToDevicePixels = false,
                              DataContext = annotation,
                          };
            RenderOptions.SetCachingHint(tipPath, CachingHint.Cache);
            // Placed with the same annotation as the shaft, so both share one position on the
            // canvas.
            tipPath.PlaceElementInCanvas(annotation);

            // Stroking applies its own alpha on top of the parent's Opacity, so shaft ends inside
            // the tips would otherwise show through a transparent tip. Clip the shaft to its area
            // outside the tips so opacity only blends against whatever is actually behind them.
            path.Clip = opacity < 1 ? GetShaftClipOutsideTips(tips, thickness) : null;

            // A tip path left from an earlier call is taken out of its panel before the table
            // points at the new one.
            if (MeasureTipPaths.TryGetValue(path, out var existing))
            {
                (existing.Parent as Panel)?.Children.Remove(existing);
            }
            // The new tip path replaces any earlier entry and is registered with the manager under
            // the tips group.
            MeasureTipPaths.AddOrUpdate(path, tipPath);
            annotationManager.SetAnnotationSubElements(
                annotation.Id,
                MeasureTipsGroup,
                tipPath);

            // When the shaft is in a panel, the tips go right after it so they draw on top, with
            // visibility following the annotation; otherwise the manager draws the group.
            if (path.Parent is Panel parent)
            {
                tipPath.Visibility = annotation.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                parent.Children.Insert(parent.Children.IndexOf(path) + 1, tipPath);
            }
            else
            {
                annotationManager.DrawAnnotationSubElements(
                    annotation.Id,
                    MeasureTipsGroup,
                    annotation.IsVisible);
            }
        }

        /// <summary>
        /// Returns the area around the tips minus their stroked outlines, shifted into the shaft's
        /// local space; parts of the shaft outside that area are clipped away too.
        /// </summary>
        private static Geometry GetShaftClipOutsideTips(System.Windows.Media.PathGeometry tips, double thickness)
        {
            // Cut the stroked outline of the tips out of the area around them.
            var tipOutlines = new System.Windows.Media.PathGeometry(tips.Figures.Where(figure =>
                figure.Segments.Any(segment => segment.IsStroked)));
            // Widening with this pen turns each stroked tip line into the filled area it covers,
            // including round ends and joins.
            var arrowStroke = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, thickness)
                              {
                                  StartLineCap = PenLineCap.Round,
                                  EndLineCap = PenLineCap.Round,
                                  LineJoin = System.Windows.Media.PenLineJoin.Round,
                              };
            var tipBounds = tips.Bounds;
            var inset = thickness / 2;
            // The rectangle grows the tips' bounds by one stroke width on every side.
            var background = new System.Windows.Media.RectangleGeometry(Rect.Inflate(tipBounds, thickness, thickness));
            // Tip bounds at left 100, top 50 with thickness 4 give a shift of (−98, −48), putting
            // the tips' left and top edges at 2, half a stroke in from the local origin.
            var clip = System.Windows.Media.Geometry.Combine(
                background,
                tipOutlines.GetWidenedPathGeometry(arrowStroke),
                System.Windows.Media.GeometryCombineMode.Exclude,
                new System.Windows.Media.TranslateTransform(inset - tipBounds.Left, inset - tipBounds.Top));
            // Frozen before it is assigned as a clip.
            clip.Freeze();
            return clip;
        }

        private const string MeasureBadgesGroup = "measureBadges";
        private const string SubElementsGroup = "subElements";

        /// <summary>
        /// Runs once, after the field initialisers above, before any member of this class is used.
        /// </summary>
        static AnnotationHelpers()
        {
            // The dictionary is added to the application only when an Application exists; the
            // templates below are still read from the local dictionary.
            var resources = new ResourceDictionary { Source = new Uri("/LannoDor;component/Themes/AnnotationTemplates.xaml", UriKind.Relative) };
            // The legend templates and the badge brush are looked up on the application.
            Application.Current?.Resources.MergedDictionaries.Add(resources);
            // Each template is looked up under its field's name, so the XAML keys must match these
            // names exactly.
            IconBadgeHyperlinkTemplate = (DataTemplate)resources[nameof(IconBadgeHyperlinkTemplate)];
            IconWarningBadgeTemplate = (DataTemplate)resources[nameof(IconWarningBadgeTemplate)];
            IconPhotoAnnotationTemplate = (DataTemplate)resources[nameof(IconPhotoAnnotationTemplate)];
            IconBadgeIssueTemplate = (DataTemplate)resources[nameof(IconBadgeIssueTemplate)];
            LightBlue = System.Windows.Media.Color.FromRgb(0x90, 0xCA, 0xF9);
            DashedStrokeDashes = FrozenDashes(LineStyle.Dashed);
            DottedStrokeDashes = FrozenDashes(LineStyle.Dotted);
            // Shapes and lines, including the marker and highlighter types.
            AnnotationWithThicknessOffset = new[]
            {
                AnnotationType.Square, AnnotationType.Circle, AnnotationType.Cloud, AnnotationType.Cross, AnnotationType.Checkmark, AnnotationType.Ellipse,
                AnnotationType.Rectangle, AnnotationType.Line, AnnotationType.PolyLine, AnnotationType.Polygon, AnnotationType.PolyCloud,
                AnnotationType.Marker, AnnotationType.Highlighter
            };
            TextElementFontFamily = new FontFamily("Segoe UI");
            // Loads the count symbols font embedded in the application's resources.
            CountSymbolsFontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Resources/Fonts/#count-symbols");
            SmartPathTextFontFamily = new FontFamily("Arial");
            ArrowWithTextPadding = 20;
            TextPadding = 10;
        }

        /// <summary>
        /// Page units to layer units: half.
        /// </summary>
        public static WinPoint ToWindowsPoint(this GeometryPoint point) => new((double)point.X * 0.5, (double)point.Y * 0.5);

        /// <summary>
        /// Unlike ToWindowsPoint, copies the coordinates unscaled.
        /// </summary>
        public static Client.Entities.Annotations.Point ToSuPoint(this GeometryPoint point) => new((double)point.X, (double)point.Y);

        /// <summary>
        /// The element that draws the markup, named after it.
        /// </summary>
        public static FrameworkElement ToAnnotationView(this AnnotationViewModel annotation, float scale)
        {
            // Smart path annotations are handled before the type switch, whatever their
            // AnnotationType.
            if (annotation is SmartPathAnnotationViewModel smartPath)
            {
                return smartPath.ToSmartPathView(scale);
            }

            // Any type not listed gets a plain path from GeneratePath.
            return annotation.AnnotationType switch
            {
                AnnotationType.Hyperlink => GenerateHyperlink(annotation, scale),
                AnnotationType.Photo or AnnotationType.File or AnnotationType.SelectPhoto => GeneratePhotos(annotation, scale),
                AnnotationType.Issue => GenerateIssue(annotation, scale),
                AnnotationType.Stamp => GenerateStamp(annotation, scale),
                AnnotationType.WorkflowPin => GenerateWorkflowPin(annotation),
                // UpdateCountElement gives it its symbol, fitted to the count's box.
                AnnotationType.Count => new Path { Name = annotation.GetUiNameForAnnotation(), DataContext = annotation, Stretch = Stretch.Fill },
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
            // A smart path geometry takes precedence over the smart path markup, and a geometry
            // whose tool is not Count is drawn as a linear run with drops.
            if (annotation.SmartPathGeometry is { } geometry)
            {
                if ((SmartPathAnnotationType)geometry.DrawingToolId != SmartPathAnnotationType.Count)
                {
                    return GenerateEstimateLinearWithDropPath(annotation, scale);
                }

                // A count is one glyph in a TextBlock that ignores hit testing, sized and centred
                // by UpdateEstimateCount.
                var count = new TextBlock { Name = annotation.GetUiNameForAnnotation(), DataContext = annotation, IsHitTestVisible = false };
                UpdateEstimateCount(count, annotation, geometry, scale);
                return count;
            }

            var markup = annotation.SmartPathAnnotation;
            // A null markup falls to the default case and gets a collapsed placeholder, as does
            // any type not listed.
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
                    // A box without a bounding box cannot be sized, so it gets a collapsed
                    // placeholder.
                    return annotation.BoundingBox is { } box
                        ? GenerateDynamicTextBox(annotation, scale, new Rect(box.Left, box.Top, box.Width, box.Height))
                        : CollapsedPlaceholder(annotation);
                case SmartPathAnnotationType.Cloud:
                    // Built empty, then filled by UpdateAnnotationPath with no annotation manager;
                    // the cloud branch there does not use one.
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
            // A generator that returns anything other than a Path leaves the existing element
            // untouched.
            if (GeneratePath(annotation, scale) is not Path generated)
            {
                return;
            }

            PathGeometry tips = null;
            // A measure with arrows gets its geometry rebuilt so the tips can be split off into
            // their own path. Tips stay null otherwise, which makes UpdateMeasureTips remove any
            // earlier tip path.
            if (annotation.IsMeasureWithArrows && annotation.CanBeDrawn)
            {
                // The tips are split off before the geometry is frozen.
                var geometry = GeneratePoly(annotation, updatePath);
                tips = geometry.SplitOffMeasureTips();
                // Frozen after the split, since a frozen geometry can no longer be changed.
                geometry.Freeze();
                generated.Data = geometry;
            }

            // Copies the freshly generated look onto the existing path so the element already on
            // the canvas, and anything holding it, stays the same object.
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

            // Tips take the shaft's final thickness and opacity; an opacity below 1 also clips the
            // shaft around them.
            path.UpdateMeasureTips(annotationManager, annotation, tips, path.StrokeThickness, path.Opacity);

            // Measure badges are rebuilt and drawn as their own sub-element group on each update.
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
            // Returns early with no markup, or when UpdateSmartPath3Stroke reports it has already
            // styled the path.
            if (smartPath == null || UpdateSmartPath3Stroke(path, annotation, scale, smartPath.SmartPathAnnotationType, smartPath.LineColor))
            {
                return;
            }

            switch (smartPath.SmartPathAnnotationType)
            {
                case SmartPathAnnotationType.Cloud:
                    // A null cloud is still assigned, leaving the path with no geometry.
                    var cloud = GenerateScallopedCloudPath(annotation, scale);
                    if (cloud != null)
                    {
                        // The scallops are built in page units.
                        cloud.Transform = new ScaleTransform(0.5, 0.5);
                        // The half-scale transform is set before freezing, because a frozen
                        // geometry cannot be changed.
                        cloud.Freeze();
                    }

                    path.Data = cloud;
                    // The line color is an HTML color string converted with ColorTranslator.
                    path.Stroke = System.Drawing.ColorTranslator.FromHtml(smartPath.LineColor).ToBrush();
                    path.Fill = ToFillBrush(smartPath.FillColor, 0.5);
                    // The arrow stroke width is halved to match the cloud's half-scale geometry.
                    path.StrokeThickness = annotation.GetArrowStrokeThickness(scale) * 0.5;
                    PlaceSmartPathPathInCanvas(path);
                    break;
                case SmartPathAnnotationType.Dimension:
                    CopyPath(path, GenerateEstimateDimension(annotation, scale));
                    // Without a manager the dimension line is restyled but its length text is not
                    // drawn.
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
            // Unlike UpdateAnnotationPath, the manager is used with no null check, so it must be
            // supplied.
            CopyPath(path, GenerateEstimateLinearWithDropPath(annotation, scale));
            annotationManager.SetAnnotationSubElements(annotation.Id, SubElementsGroup, GenerateEstimateLinearDrops(annotation, scale).Cast<object>().ToArray());
            annotationManager.DrawAnnotationSubElements(annotation.Id, SubElementsGroup, annotation.IsVisible);
        }

        /// <summary>
        /// Sizes a takeoff count's symbol for the scale and centres it on its point.
        /// </summary>
        public static void UpdateEstimateCount(TextBlock textBlock, SmartPathAnnotationViewModel annotation, SmartPathGeometry geometry, double scale)
        {
            // Nothing is changed without a geometry or a bounding box to centre on.
            if (geometry == null || annotation.BoundingBox is not { } box)
            {
                return;
            }

            textBlock.Text = TakeoffHelpers.GetGlyph(geometry.SymbolTypeUnicode, geometry.DrawingToolId);
            textBlock.FontFamily = CountSymbolsFontFamily;
            textBlock.Foreground = System.Drawing.ColorTranslator.FromHtml(geometry.LineColor).ToBrush();
            // Size id 4 means a custom size, halved and kept at least 1. Others scale the glyph's
            // base size by 1.6 ÷ scale capped at 4: scale 0.8 gives ×2, scale 0.2 gives ×4, scale
            // 3.2 gives ×0.5.
            textBlock.FontSize = geometry.SymbolTypeSizeId == 4
                ? Math.Max(1, annotation.GetCountSymbolCustomSize() * .5f)
                : TakeoffHelpers.GetGlyphFontSize(geometry.SymbolTypeSizeId) * Math.Min(1.6 / scale, 4);
            // Measuring without limits yields the glyph's natural size, used next to centre it.
            textBlock.Measure(new WinSize(double.PositiveInfinity, double.PositiveInfinity));
            // The box centre is halved into layer units.
            var center = box.Center().ToWindowsPoint();
            var size = textBlock.DesiredSize;
            Canvas.SetLeft(textBlock, center.X - size.Width / 2);
            Canvas.SetTop(textBlock, center.Y - size.Height / 2);
            // The render box is the glyph's measured rectangle, so hit areas follow the symbol
            // rather than the source box.
            annotation.RenderBoundingBox = new Rect(center.X - size.Width / 2, center.Y - size.Height / 2, size.Width, size.Height).ToAnnotationBounds();
        }

        /// <summary>
        /// Takes the geometry, stroke and place of a freshly built path.
        /// </summary>
        private static void CopyPath(Path path, FrameworkElement built)
        {
            // Anything built that is not a Path is ignored and the target stays as it was.
            if (built is not Path source)
            {
                return;
            }

            // Only geometry, stretch, stroke, thickness, visibility and position are taken; fill,
            // opacity and caps keep their current values.
            path.Data = source.Data;
            path.Stretch = source.Stretch;
            path.Stroke = source.Stroke;
            path.StrokeThickness = source.StrokeThickness;
            path.Visibility = source.Visibility;
            // An unset Left or Top on the built path reads as NaN and is copied as such.
            Canvas.SetLeft(path, Canvas.GetLeft(source));
            Canvas.SetTop(path, Canvas.GetTop(source));
        }
    }
}
