/*
 * Turns a System.Drawing integer rectangle into a WPF Rect with the same position and size,
 * unscaled.
 */
namespace LannoDor.Extensions;

public static class RectExtensions
{
    public static System.Windows.Rect ToRect(this System.Drawing.Rectangle rectangle)
    {
        return new System.Windows.Rect(new System.Windows.Point(rectangle.X, rectangle.Y), new System.Windows.Size(rectangle.Width, rectangle.Height));
    }
}
