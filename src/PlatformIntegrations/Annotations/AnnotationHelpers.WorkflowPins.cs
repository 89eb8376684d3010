/*
 * Builds and updates the workflow pin shown for an annotation on the document canvas.
 * GenerateWorkflowPin wraps a WorkflowPinMarker, bound to the annotation's WorkflowPinInfo, in a
 * named Grid whose DataContext is the annotation. UpdateWorkflowPin later finds that marker inside
 * the grid, scales it against the document scale, rotates the grid about the pin tip, stores the
 * annotation's RenderBoundingBox and then places the grid. GetArrowPoints separately computes two
 * transformed triangles along a horizontal arrow.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Controls.Workflows;
using LannoDor.Core.Helpers;
using LannoDor.Core.ViewModels.Annotations;
using Point = System.Windows.Point;
using AnnotationPoint = LannoDor.Client.Entities.Annotations.Point;
using Size = System.Windows.Size;

namespace LannoDor.PlatformIntegrations.Annotations;

public static partial class AnnotationHelpers
{
    private static FrameworkElement GenerateWorkflowPin(AnnotationViewModel annotation)
    {
                // The marker's DataContext is the pin info, not the annotation, so the four
                // bindings below resolve against WorkflowPinInfo.
                WorkflowPinMarker workflowPin = new()
                {
                    DataContext = annotation.WorkflowPinInfo,
                };
                _ = workflowPin.SetBinding(
                    WorkflowPinMarker.StatusColorProperty,
                    new Binding("WorkflowStatusColor")
                );
                _ = workflowPin.SetBinding(
                    WorkflowPinMarker.BorderColorProperty,
                    new Binding("WorkflowStatusBorderColor")
                );
                _ = workflowPin.SetBinding(
                    WorkflowPinMarker.IconNameProperty,
                    new Binding("WorkflowIconName")
                );
                _ = workflowPin.SetBinding(
                    WorkflowPinMarker.NumberProperty,
                    new Binding("WorkflowNumber")
                );

                // Hit testing is off, so the grid and its pin do not take mouse input.
                Grid grid = new()
                {
                    Name = GetUiNameForAnnotation(annotation),
                    DataContext = annotation,
                    IsHitTestVisible = false,
                };

                _ = grid.Children.Add(workflowPin);

                return grid;
    }

    /// <summary>
    /// This function takes an annotation and gets the already present view element out of the grids
    /// It then updates the view element inline
    /// </summary>
    public static void UpdateWorkflowPin(this Grid grid, AnnotationViewModel annotation, double scale)
    {
        // Only the first marker child is updated; a grid without one is left as is, with no
        // bounding box or placement change.
        WorkflowPinMarker? workflowPin = grid.Children.OfType<WorkflowPinMarker>().FirstOrDefault();
        if (workflowPin is null)
        {
            return;
        }

        // DataContext is reassigned only when the info object itself has changed, so the bindings
        // are refreshed only for a new instance.
        if (!ReferenceEquals(workflowPin.DataContext, annotation.WorkflowPinInfo))
        {
            workflowPin.DataContext = annotation.WorkflowPinInfo;
        }

        // Inverse of the document scale, so the pin keeps the same size on screen.
        double onScreenDesignSize = WorkflowPinScreenScale / scale;

        // Tip offset in the scaled pin: doubling the document scale halves this factor, and so
        // halves both offsets.
        double pinOffsetX = WorkflowPinMarker.TipOffset.X * onScreenDesignSize;
        double pinOffsetY = WorkflowPinMarker.TipOffset.Y * onScreenDesignSize;

        // Scale the pin to the desired screen size and rotate it around its tip.
        workflowPin.LayoutTransform = new ScaleTransform(onScreenDesignSize, onScreenDesignSize);

        // The negated document rotation pivots on the scaled tip, keeping the tip anchored while
        // the pin stays upright on screen.
        grid.RenderTransform = annotation.DocumentRotation == 0
            ? Transform.Identity
            : new RotateTransform(
                -annotation.DocumentRotation,
                pinOffsetX,
                pinOffsetY
            );

        // Fall back to Measure() when ActualWidth is not available yet.
        double pinWidth = workflowPin.ActualWidth;
        if (pinWidth <= 0d)
        {
            workflowPin.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // DesiredSize includes the LayoutTransform scale, so dividing by the factor brings it
            // back to the unscaled width that ActualWidth reports.
            pinWidth = workflowPin.DesiredSize.Width / onScreenDesignSize;
        }

        // Bounds are taken from the annotation's first point, with the pin width and a height of
        // twice the scale factor.
        AnnotationPoint firstPoint = annotation.GetFirstPoint();
        (double Left, double Top, double Width, double Height) bounds = WorkflowPinGeometry.Bounds(
            firstPoint.X,
            firstPoint.Y,
            pinWidth,
            onScreenDesignSize * 2
        );
        // The last two arguments are right and bottom edges, made from left plus width and top
        // plus height; the int casts drop any fraction.
        annotation.RenderBoundingBox = new Rectangle(
            (int)bounds.Left,
            (int)bounds.Top,
            (int)(bounds.Left + bounds.Width),
            (int)(bounds.Top + bounds.Height)
        );

        // Placement runs after RenderBoundingBox is set.
        PlaceElementInCanvas(grid, annotation);
    }
    /// <summary>
    /// With length 10, headWidth 4 and headLength 3, the first triangle is (3,2),(0,0),(3,-2) and
    /// the second is (7,2),(10,0),(7,-2), each then mapped through transform.
    /// </summary>
    internal static ((Point, Point, Point) A, (Point, Point, Point) Top)
        GetArrowPoints(double length, double headWidth, double headLength, Transform transform)
    {
        double headBase = length - headLength;

        // Points in local space (arrow runs horizontally left-to-right), then transformed.
        Point[] transformedPoints = new Point[]
        {
            new Point(headLength, headWidth / 2),
            new Point(0,  0),
            new Point(headLength, -headWidth / 2),
            new Point(headBase, headWidth / 2),
            new Point(length,    0),
            new Point(headBase, -headWidth / 2)
        }.Select(transform.Transform).ToArray();

        return 
        (
            (transformedPoints[0], transformedPoints[1], transformedPoints[2]),
            (transformedPoints[3], transformedPoints[4], transformedPoints[5])
        );
    }

    /// <summary>
    /// The point is passed by reference, so an implementation can move it in place.
    /// </summary>
    private delegate void Increment(ref Point point, double radius);
}
