using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LannoDor.Entities;

namespace LannoDor.Extensions;

public static class BitmapExtensions
{
    /// <summary>
    /// The image, read at once and frozen so that any thread may use it.
    /// </summary>
    public static BitmapSource ToBitmapSource(this Uri uri, bool alwaysRefreshCache = false, int? decodePixelWidth = null, int? decodePixelHeight = null)
    {
        var bitmap = new BitmapImage();
        bitmap.BeginInit();
        bitmap.UriSource = uri;
        bitmap.CacheOption = BitmapCacheOption.OnLoad;
        if (alwaysRefreshCache)
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
        if (decodePixelWidth is { } width)
            bitmap.DecodePixelWidth = width;
        if (decodePixelHeight is { } height)
            bitmap.DecodePixelHeight = height;
        bitmap.EndInit();
        bitmap.Freeze();
        return bitmap;
    }

    /// <summary>
    /// A frozen Bgra32 copy of the image, for pixel editing.
    /// </summary>
    public static BitmapSource ToBitmapSource32Bits(this Uri uri)
    {
        var converted = new FormatConvertedBitmap(uri.ToBitmapSource(), PixelFormats.Bgra32, null, 0);
        converted.Freeze();
        return converted;
    }

    /// <summary>
    /// The pixels of a 32-bit BGRA image, row by row.
    /// </summary>
    public static IEnumerable<PixelColor> GetPixels(this BitmapSource bitmap)
    {
        var pixels = new PixelColor[bitmap.PixelWidth * bitmap.PixelHeight];
        bitmap.CopyPixels(pixels, bitmap.PixelWidth * 4, 0);
        return pixels;
    }

    public static BitmapSource ToBitmapSource(this PixelColor[] pixels, int pixelWidth, int pixelHeight, double dpiX, double dpiY,
        PixelFormat format, BitmapPalette palette)
    {
        var bitmap = BitmapSource.Create(pixelWidth, pixelHeight, dpiX, dpiY, format, palette, pixels, pixelWidth * 4);
        bitmap.Freeze();
        return bitmap;
    }

    /// <summary>
    /// Nearly white: every channel above 240.
    /// </summary>
    public static bool IsPixelWhite(this PixelColor pixel) => pixel.Red > 240 && pixel.Green > 240 && pixel.Blue > 240;

    public static PixelColor ToPixelColor(this Color color) => new() { Blue = color.B, Green = color.G, Red = color.R, Alpha = color.A };
}
