/*
 * Maps an ItemType to a localized label. By default it returns the plural names for files, folders
 * and favorites. When the parameter is the exact string "date_header", it returns the file and
 * folder header texts instead. Any other case gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Plugin.ResxLocalization;
using LannoDor.Client.Entities;

namespace LannoDor.Converters
{
    public class ItemTypeToLocalizedStringConverter : IValueConverter
    {
        private readonly IMvxLanguageBinder? _languageBinder;

        public ItemTypeToLocalizedStringConverter()
        {
            // The language binder is resolved once, in the constructor, from the MvvmCross IoC
            // container.
            _languageBinder = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not an ItemType become null and reach the null arm of either switch.
            var v = value as ItemType?;

            // 날짜 헤더
            if (parameter != null && string.Equals(parameter.ToString(), "date_header"))
            {
                // Favorite has no header text, so a favorite item in header mode yields null.
                return v switch
                {
                    ItemType.File => _languageBinder.GetText("file_header"),
                    ItemType.Folder => _languageBinder.GetText("folder_header"),
                    _ => null
                };
            }
            // Each key is looked up through the binder on every conversion, so the text follows
            // the current language when the binding is re-evaluated.
            return v switch
            {
                ItemType.File => _languageBinder.GetText("file_plural"),
                ItemType.Folder => _languageBinder.GetText("folder_plural"),
                ItemType.Favorite => _languageBinder.GetText("favorite_plural"),
                _ => null
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
