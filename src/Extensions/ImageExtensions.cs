using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace LannoDor.Extensions;

public static class ImageExtensions
{
    private const int OrientationPropertyId = 0x0112;
    private const int DateTimeOriginalPropertyId = 0x9003;

    /// <summary>
    /// Turns the image upright as its EXIF orientation says, and drops the tag so it is not
    /// applied twice.
    /// </summary>
    public static void ApplyExifRotation(this Image image)
    {
        if (!image.PropertyIdList.Contains(OrientationPropertyId)) return;

        var rotation = image.GetPropertyItem(OrientationPropertyId).Value[0] switch
        {
            2 => RotateFlipType.RotateNoneFlipX,
            3 => RotateFlipType.Rotate180FlipNone,
            4 => RotateFlipType.Rotate180FlipX,
            5 => RotateFlipType.Rotate90FlipX,
            6 => RotateFlipType.Rotate90FlipNone,
            7 => RotateFlipType.Rotate270FlipX,
            8 => RotateFlipType.Rotate270FlipNone,
            _ => RotateFlipType.RotateNoneFlipNone
        };
        image.RotateFlip(rotation);
        image.RemovePropertyItem(OrientationPropertyId);
    }

    /// <summary>
    /// Scales down to fit maxWidth × maxHeight, keeping the aspect ratio. An image that already
    /// fits is returned as is (the same instance).
    /// </summary>
    public static Image Resize(this Image image, int maxWidth, int maxHeight)
    {
        var scale = Math.Min((double)maxWidth / image.Width, (double)maxHeight / image.Height);
        if (scale >= 1) return image;

        var resized = new Bitmap(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
        using var graphics = Graphics.FromImage(resized);
        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        graphics.DrawImage(image, 0, 0, resized.Width, resized.Height);
        return resized;
    }

    public static byte[] ToJpegBytes(this Image image)
    {
        using var stream = new MemoryStream();
        image.Save(stream, ImageFormat.Jpeg);
        return stream.ToArray();
    }

    /// <summary>
    /// The EXIF capture time (DateTimeOriginal, local time); the current time when the image has
    /// none.
    /// </summary>
    public static DateTimeOffset GetJpegExifTakenOn(this Image image)
    {
        if (image.PropertyIdList.Contains(DateTimeOriginalPropertyId) &&
            DateTime.TryParseExact(Encoding.ASCII.GetString(image.GetPropertyItem(DateTimeOriginalPropertyId).Value).TrimEnd('\0'),
                "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var takenOn))
        {
            return takenOn;
        }

        return DateTimeOffset.Now;
    }

    public static DateTimeOffset GetJpegExifTakenOn(this string path)
    {
        // Only the metadata is needed, so the pixel data is not validated.
        using var stream = File.OpenRead(path);
        using var image = Image.FromStream(stream, false, false);
        return image.GetJpegExifTakenOn();
    }
}
