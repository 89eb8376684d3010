using System.Globalization;
using MvvmCross.Converters;

namespace LannoDor.Core.Converters
{
    /// <summary>
    /// Shows a person's name stored as "Last, First" as "First Last"; null for an empty name.
    /// </summary>
    public class LocalizedFullNameConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            var parts = value.Split(',', 2, StringSplitOptions.TrimEntries);
            return parts.Length == 2 && parts[1].Length > 0 ? $"{parts[1]} {parts[0]}" : value.Trim();
        }
    }
}
