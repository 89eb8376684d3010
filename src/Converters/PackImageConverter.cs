using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace LannoDor.Converters;

/// <summary>
///     Converts a file name to a bitmap source by using the pack uri scheme, refer to
///     https://docs.microsoft.com/en-us/dotnet/framework/wpf/app-development/pack-uri-scheme
///     It is a prefix to a bound property value and its <see cref="Folder"/> property can be used as a subfolder path
///     e.g. {folder}/{bound file name}
/// </summary>
public class PackImageConverter : IValueConverter
{
    public string? Folder { get; set; }

    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not string fileName || string.IsNullOrWhiteSpace(fileName))
            return null;

        // Trailing slashes on the folder are trimmed so "icons/" and "icons" both give
        // "icons/a.png".
        var path = string.IsNullOrEmpty(Folder) ? fileName : $"{Folder.TrimEnd('/')}/{fileName}";

        var uri = new Uri($"pack://application:,,,/{path}", UriKind.Absolute);

        try
        {
            // Probes the resource first so a missing file returns null here instead of failing
            // later inside the bitmap load.
            var resource = Application.GetResourceStream(uri);
            if (resource == null)
                return null;

            var rv = new BitmapImage(uri);
            // Freezing makes the image usable from threads other than the one that created it and
            // lets WPF share it.
            rv.Freeze();

            return rv;
        }
        // this means the resource doesn't exist
        catch (IOException)
        {
            return null;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
