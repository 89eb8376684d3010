/*
 * Turns a comment's date into header text. A date that falls on today becomes the localized
 * "today" text, and any other date becomes a long date in the app's current language. Values that
 * do not parse as a date give an empty string.
 */
using System;
using System.Windows.Data;
using MvvmCross.Localization;
using MvvmCross;
using MvvmCross.Plugin.ResxLocalization;

namespace LannoDor.Converters
{
    public class IssueCommentDateHeaderConverter : IValueConverter
    {
        private readonly IMvxLanguageBinder? _languageBinder;

        public IssueCommentDateHeaderConverter()
        {
            _languageBinder = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is turned into a string and parsed again with DateTime.TryParse, which
            // uses the thread's current culture, so the string must match that culture's date
            // format.
            if (DateTime.TryParse(value?.ToString(), out DateTime date))
            {
                // Only the calendar date is compared, so any time of day on today's date produces
                // "today".
                if (date.Date == DateTime.Today)
				{
                    return _languageBinder.GetText("today");
				} 
                else
				{
                    // The text provider is resolved on every call. If it is not an
                    // MvxResxTextProvider, the culture is null and ToString falls back to the
                    // current culture.
                    var cultureInfo = (Mvx.IoCProvider.Resolve<IMvxTextProvider>() as MvxResxTextProvider)?.CurrentLanguage;

                    return date.ToString("D", cultureInfo);
				}
			}
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
