/*
 * Turns annotation entity values into WPF drawing objects and measures or edits visuals: colours
 * become frozen brushes, annotation matrices become transforms, templates and canvas children
 * report their sizes, and bitmaps get one colour made transparent. The methods are static and
 * share no state. Brushes and bitmaps are frozen before they are returned, so other threads can
 * use them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LannoDor.Client.Entities.Annotations;
using Color = System.Windows.Media.Color;
using Size = System.Windows.Size;

namespace LannoDor.Extensions;

public static class AnnotationExtensions
{
    public static Brush ToBrush(this Client.Entities.Annotations.Color color, double alpha = 1)
    {
        // The alpha argument is clamped to 0–1 and scales the colour's own alpha. For example, A =
        // 200 with alpha 0.5 gives 100.
        var brush = new SolidColorBrush(Color.FromArgb((byte)Math.Round(color.A * Math.Clamp(alpha, 0, 1)), color.R, color.G, color.B));
        brush.Freeze();
        return brush;
    }

    /// <summary>
    /// An identity matrix returns the shared Transform.Identity instead of allocating a new
    /// transform.
    /// </summary>
    public static Transform ToTransform(this AnnotationMatrix matrix) =>
        matrix == AnnotationMatrix.Identity
            ? Transform.Identity
            : new MatrixTransform(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY);

    public static double GetPixelsPerDip(this Visual visual) => VisualTreeHelper.GetDpi(visual).PixelsPerDip;

    /// <summary>
    /// The size the template's content asks for.
    /// </summary>
    public static Size GetDataTemplateBaseSize(this DataTemplate template)
    {
        // LoadContent builds a new instance on each call. A null template, or a root that is not a
        // FrameworkElement, gives Size.Empty.
        if (template?.LoadContent() is not FrameworkElement content)
        {
            return Size.Empty;
        }

        // Measuring with infinite space yields the content's natural size.
        content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        return content.DesiredSize;
    }

    /// <summary>
    /// A copy of the image where the key colour is transparent.
    /// </summary>
    public static BitmapSource ToTransparent(this BitmapSource source, Color key)
    {
        // Converting to Bgra32 fixes the byte order B, G, R, A for every pixel, which the index
        // arithmetic below relies on.
        var converted = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
        var stride = converted.PixelWidth * 4;
        var pixels = new byte[stride * converted.PixelHeight];
        converted.CopyPixels(pixels, stride, 0);
        for (var i = 0; i < pixels.Length; i += 4)
        {
            // Only the colour channels are compared, and they must match exactly. The key's alpha
            // is ignored.
            if (pixels[i] == key.B && pixels[i + 1] == key.G && pixels[i + 2] == key.R)
            {
                pixels[i + 3] = 0;
            }
        }

        var result = BitmapSource.Create(converted.PixelWidth, converted.PixelHeight, source.DpiX, source.DpiY, PixelFormats.Bgra32, null, pixels, stride);
        result.Freeze();
        return result;
    }

    /// <summary>
    /// The element's place on its canvas with the size it asks for.
    /// </summary>
    public static Rect GetBoundsDesired(this FrameworkElement element)
    {
        var left = Canvas.GetLeft(element);
        var top = Canvas.GetTop(element);
        // Unset (NaN) Left and Top count as 0. DesiredSize is only meaningful after a measure
        // pass.
        return new Rect(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top, element.DesiredSize.Width, element.DesiredSize.Height);
    }
}
