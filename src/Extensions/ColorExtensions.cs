using System.Windows.Media;

namespace LannoDor.Extensions;

public static class ColorExtensions
{
    /// <summary>
    /// A new, unfrozen SolidColorBrush, so callers may still change its Opacity.
    /// </summary>
    public static Brush ToBrush(this System.Drawing.Color color, double opacity = 1) =>
        new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) { Opacity = opacity };

    public static System.Drawing.Color ToColor(this SolidColorBrush brush) =>
        System.Drawing.Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
}
