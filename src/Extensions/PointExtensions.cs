/*
 * Converts geometry between WPF types and the annotation Point, Rectangle and Size types, where
 * annotation coordinates are twice the WPF ones: points, rectangle corners and sizes are doubled
 * going to annotation space, and points and corners are halved coming back. Center stays in WPF
 * space, and ToRectangle copies values unscaled.
 */
using AnnotationPoint = LannoDor.Client.Entities.Annotations.Point;
using AnnotationRectangle = LannoDor.Client.Entities.Annotations.Rectangle;
using AnnotationSize = LannoDor.Client.Entities.Annotations.Size;

namespace LannoDor.Extensions;

public static  class PointExtensions
{
    public static AnnotationPoint ToAnnotationPoint(this System.Windows.Point point)
    {
        return new AnnotationPoint(point.X * 2d, point.Y * 2d);
    }

    public static System.Windows.Point ToWindowsPoint(this AnnotationPoint point)
    {
        return new System.Windows.Point(point.X * 0.5, point.Y * 0.5);
    }

    public static AnnotationRectangle ToAnnotationBounds(this System.Windows.Rect rect) 
        => new AnnotationRectangle(ToAnnotationPoint(rect.TopLeft), ToAnnotationPoint(rect.BottomRight));

    public static System.Windows.Rect ToWindowsRect(this AnnotationRectangle rect) 
        => new(ToWindowsPoint(rect.TopLeft()), ToWindowsPoint(rect.BottomRight()));

    public static AnnotationSize ToAnnotationSize(this System.Windows.Size size)
    {
        return new AnnotationSize((float) size.Width * 2f,
            (float) size.Height * 2f);
    }

    public static System.Windows.Point Center(this System.Windows.Rect bounds)
    {
        var centerX = bounds.Left + bounds.Width / 2;
        var centerY = bounds.Top + bounds.Height / 2;
        return new System.Windows.Point(centerX, centerY);
    }

    public static AnnotationRectangle ToRectangle(this System.Windows.Rect rect)
    {
        // Left, Top, Right and Bottom are passed as truncated ints, so 10.7, 3.2, 20.9, 8.5 become
        // 10, 3, 20, 8; unlike ToAnnotationBounds nothing is doubled.
        return new AnnotationRectangle((int) rect.Left, (int) rect.Top, (int) rect.Right, (int) rect.Bottom);
    }
}
