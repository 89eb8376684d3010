using System.Globalization;
using LannoDor.Core.Services;
using MvvmCross;
using MvvmCross.Converters;

namespace LannoDor.Core.Converters
{
    /// <summary>
    /// Shows a time in the chosen time zone (PreferencesService.ShownTime) and the app's language.
    /// The parameter is the format in braces ("{g}"), as MvxDateLocalizationConverter passes it;
    /// anything but a time goes through unchanged.
    /// </summary>
    public class DateLocalizationConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTimeOffset? time = value switch { DateTimeOffset offset => offset, DateTime date => date, _ => null };
            if (time == null)
                return value;

            var preferences = Mvx.IoCProvider.Resolve<PreferencesService>();
            var format = (parameter as string)?.Trim('{', '}') ?? "g";
            return preferences.ShownTime(time.Value).ToString(format, preferences.CurrentLanguage);
        }
    }
}
