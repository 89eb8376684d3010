using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LannoDor.Core.Models;

namespace LannoDor.Controls;

/// <summary>
/// Color wheel with snap to <see cref="LannoDor.Core.Models.ColorWheel"/> (extends past color wheel bounds)
/// </summary>
public class ColorWheelView : FrameworkElement
{
    /// <summary>
    /// Points in the color wheel
    /// </summary>
    private const int WheelPixels = 360;

    public ColorWheelView()
    {
        // High-quality scaling smooths the fixed 360 pixel wheel bitmap when it is stretched to
        // the control size.
        RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
    }

    /// <summary>
    /// Pre-computed bitmap sequence of gradient with anti-aliased edges rendering 
    /// </summary>
    private static readonly Lazy<BitmapSource> WheelBitmap = new(RenderWheel);

    public static readonly DependencyProperty WheelXProperty = DependencyProperty.Register(
        nameof(WheelX),
        typeof(double),
        typeof(ColorWheelView),
        new FrameworkPropertyMetadata(
            defaultValue: 0.0,
            flags: FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty WheelYProperty = DependencyProperty.Register(
        nameof(WheelY),
        typeof(double),
        typeof(ColorWheelView),
        new FrameworkPropertyMetadata(
            defaultValue: 0.0,
            flags: FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ThumbBrushProperty = DependencyProperty.Register(
        nameof(ThumbBrush),
        typeof(Brush),
        typeof(ColorWheelView),
        new FrameworkPropertyMetadata(
            defaultValue: null,
            flags: FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ShowThumbProperty = DependencyProperty.Register(
        nameof(ShowThumb),
        typeof(bool),
        typeof(ColorWheelView),
        new FrameworkPropertyMetadata(
            defaultValue: true,
            flags: FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// X position of visible position marker in [-1.0, 1.0]
    /// </summary>
    public double WheelX
    {
        get => (double)GetValue(WheelXProperty);
        set => SetValue(WheelXProperty, value);
    }

    /// <summary>
    /// Y position of visible position marker in [-1.0, 1.0]
    /// </summary>
    public double WheelY
    {
        get => (double)GetValue(WheelYProperty);
        set => SetValue(WheelYProperty, value);
    }

    /// <summary>
    /// Custom brush to show at the thumb position
    /// </summary>
    public Brush ThumbBrush
    {
        get => (Brush)GetValue(ThumbBrushProperty);
        set => SetValue(ThumbBrushProperty, value);
    }

    /// <summary>
    /// True if the visible wheel position thumb should be shown, false otherwise
    /// </summary>
    public bool ShowThumb
    {
        get => (bool)GetValue(ShowThumbProperty);
        set => SetValue(ShowThumbProperty, value);
    }

    private static readonly Pen ThumbPen = CreatePen(Brushes.White, 3);
    /// <summary>
    /// A 40 percent black outline, slightly larger than the thumb, keeps the white ring visible on
    /// light colours.
    /// </summary>
    private static readonly Pen ThumbOutlinePen = CreatePen(new SolidColorBrush(Color.FromArgb(102, 0, 0, 0)), 1);

    public const double ThumbRadius = 9;

    /// <returns>The location center point of the color wheel inside given size</returns>
    public static Point GetCenter(Size size) => new Point(size.Width / 2, size.Height / 2);

    /// <returns>The radius of the color wheel of a given size</returns>
    public static double GetRadius(Size size) => Math.Min(size.Width, size.Height) / 2;

    protected override void OnRender(DrawingContext drawingContext)
    {
        var area = new Size(ActualWidth, ActualHeight);
        var center = GetCenter(area);
        var radius = GetRadius(area);
        // Zero size, such as before layout, draws nothing.
        if (radius <= 0)
        {
            return;
        }

        // The transparent rectangle makes the whole area hit-testable, not just the drawn wheel.
        drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(area));

        drawingContext.DrawImage(WheelBitmap.Value,
            new Rect(center.X - radius, center.Y - radius, radius * 2, radius * 2));

        if (ShowThumb)
        {
            // WheelX and WheelY are scaled by the radius, so 1.0 lands on the rim; values past 1
            // draw outside it.
            var thumbPosition = new Point(center.X + (WheelX * radius), center.Y + (WheelY * radius));

            drawingContext.DrawEllipse(null, ThumbOutlinePen, thumbPosition, ThumbRadius + 2, ThumbRadius + 2);
            drawingContext.DrawEllipse(ThumbBrush, ThumbPen, thumbPosition, ThumbRadius, ThumbRadius);
        }
    }

    /// <returns>A bitmap of the wheel with anti aliased edge</returns>
    private static BitmapSource RenderWheel()
    {
        // Calculate in BGRA
        byte[] pixels = new byte[WheelPixels * WheelPixels * 4];

        // size is the half width in pixels, so one unit of wheel coordinates spans 180 pixels and
        // scale is one pixel in unit terms.
        const double size = (double)WheelPixels / 2;
        const double extendedSize = size;
        const double scale = 1 / extendedSize;

        // Convert pixel position to unit coords (-1.0, 1.0). Center of pixel = (x + 0.5)
        for (int row = 0; row < WheelPixels; ++row)
        for (int column = 0; column < WheelPixels; ++column)
        {
            // Pixel centres are used, so column 0 maps to (0.5 - 180) / 180, about -0.997.
            var point = new WheelPoint(((column + 0.5 - size) / size), ((row + 0.5 - size) / size));

            // Get the distance from origin scaled to outer edge
            double distance = Math.Sqrt((point.X * point.X) + (point.Y * point.Y));

            // Outside of anti aliasing...
            if (distance > 1 + scale)
            {
                // Pixels more than one pixel beyond the rim stay fully transparent zero bytes.
                continue;
            }

            // Inside wheel - snap is 1.0, otherwise scale is outside of the wheel
            const double snapRatio = 1.0;
            // Points in the anti-aliasing fringe take the colour of the rim point in the same
            // direction.
            var newColor = ColorWheel.IsInsideWheel(point)
                ? ColorWheel.ColorAt(point, snapRatio)
                : ColorWheel.ColorAt(new WheelPoint(point.X / distance, point.Y / distance), snapRatio);

            // Smooth over the outer edge - this extends it to the reported distance
            double alpha = Math.Clamp((1 + scale - distance) / scale, 0.0, 1.0);

            int i = ((row * WheelPixels) + column) * 4;
            // Colour channels are multiplied by alpha because the format is premultiplied Pbgra32.
            pixels[i + 0] = (byte)(newColor.B * alpha);
            pixels[i + 1] = (byte)(newColor.G * alpha);
            pixels[i + 2] = (byte)(newColor.R * alpha);
            pixels[i + 3] = (byte)(255 * alpha);
        }

        var bitmap = BitmapSource.Create(WheelPixels, WheelPixels, 96, 96, PixelFormats.Pbgra32, null, pixels,
            WheelPixels * 4);
        // Freezing makes the shared bitmap usable from any thread and across instances.
        bitmap.Freeze();

        return bitmap;
    }

    /// <summary>
    /// Helper to make a pen and freeze it for repeated use
    /// </summary>
    private static Pen CreatePen(Brush brush, double thickness)
    {
        var pen = new Pen(brush, thickness);
        // Frozen pens are immutable and can be shared by every render pass.
        pen.Freeze();

        return pen;
    }
}
