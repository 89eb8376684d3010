using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LannoDor.Extensions;

public static class ElementBoundsExtensions
{
    /// <summary>
    /// The element's rectangle in the coordinates of relativeTo, render transforms included.
    /// </summary>
    public static Rect GetBoundsRelative(this FrameworkElement element, Visual relativeTo) =>
        element.TransformToVisual(relativeTo).TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));

    /// <summary>
    /// Shifts the element on its canvas; an unset position counts as 0.
    /// </summary>
    public static void Move(this FrameworkElement element, Vector delta)
    {
        var left = Canvas.GetLeft(element);
        var top = Canvas.GetTop(element);
        Canvas.SetLeft(element, (double.IsNaN(left) ? 0 : left) + delta.X);
        Canvas.SetTop(element, (double.IsNaN(top) ? 0 : top) + delta.Y);
    }
}
