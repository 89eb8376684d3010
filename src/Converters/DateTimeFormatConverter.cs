/*
 * Formats a DateTime as text in the language reported by the MvvmCross resx text provider. The
 * format comes from the parameter and defaults to "D", the long date pattern. Optionally, a date
 * equal to today is shown as the localized "today" text instead.
 */
using MvvmCross.Plugin.ResxLocalization;
using System;
using System.Globalization;
using System.Windows.Data;
using MvvmCross;
using MvvmCross.Localization;

namespace LannoDor.Converters
{
    public class DateTimeFormatConverter : IValueConverter
    {
        private readonly MvxResxTextProvider? _textProvider;

        public DateTimeFormatConverter()
        {
            // The provider is resolved once, when the converter is constructed, so the IoC
            // container must already be set up by then.
            _textProvider = Mvx.IoCProvider.Resolve<IMvxTextProvider>() as MvxResxTextProvider;
        }

        public bool UseTodayStringForCurrentDay { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not DateTime, including DateTimeOffset, are returned as they came.
            if (value is not DateTime date)
            {
                return value;
			}

            if (UseTodayStringForCurrentDay)
            {
                // The whole value, time included, is compared with today's midnight. A date at
                // 00:00 today matches, while today at 14:30 falls through to normal formatting.
                if (date == DateTime.Now.Date)
                {
                    return _textProvider.GetText(string.Empty, string.Empty, "today");
                }
            }

            var format = parameter as string ?? "D";
            // The provider's language is used in place of the binding's culture argument, so the
            // output follows the app's language setting.
            var cultureInfo = _textProvider.CurrentLanguage;

            // DateTime 문자열 포맷 변경
            return date.ToString(format, cultureInfo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
