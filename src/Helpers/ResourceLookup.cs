using System.Windows;
using System.Windows.Media;

namespace LannoDor.Helpers;

/// <summary>
/// Maps icon names (like "icon-play-500") and design tokens to resolved WPF resources from the application resources.
/// </summary>
public static class ResourceLookup
{
    private const string ResourcePrefix = "res:";

    /// <summary>
    /// Finds an icon DataTemplate by name, stripping the "res:" prefix if present.
    /// Falls back to the specified fallback if not found.
    /// </summary>
    public static DataTemplate FindIcon(string name, string fallbackName = null)
    {
        // Strip "res:" prefix if present
        if (name?.StartsWith(ResourcePrefix) == true)
            name = name.Substring(ResourcePrefix.Length);

        // A null or empty name skips the lookup and goes straight to the fallback.
        var template = string.IsNullOrEmpty(name) ? null : Application.Current?.TryFindResource(name) as DataTemplate;
        if (template == null && !string.IsNullOrEmpty(fallbackName))
            template = Application.Current?.TryFindResource(fallbackName) as DataTemplate;

        return template;
    }

    /// <summary>
    /// Finds a Brush resource by the shared cross-platform design token ("gray-700", "info-500", etc.).
    /// Returns null when the token is unrecognised, letting the caller fall back to a code-chosen brush.
    /// </summary>
    public static Brush FindBrush(string token)
    {
        var key = BrushKey(token);
        // Unknown tokens skip the resource lookup and return null.
        return key == null ? null : Application.Current?.TryFindResource(key) as Brush;
    }

    private static string BrushKey(string token)
    {
        return token switch
        {
            "success" => "SuccessBrush",
            "warning" => "WarningBrush",
            "error-500" => "Error_500Brush",
            "info-500" => "Info_500Brush",
            "red" => "ErrorBrush",
            _ when token?.StartsWith("gray-") == true => $"Grey_{token.Substring(5)}Brush",
            _ => null,
        };
    }
}
