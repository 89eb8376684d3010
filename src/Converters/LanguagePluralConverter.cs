/*
 * Returns singular- or plural-aware text by handing a resource key and a count to a plural
 * language binder. The binder and the count are found by type anywhere in the bound values, and
 * the key comes from the parameter. If any of the three is missing, the result is null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using LannoDor.Core.Services;

namespace LannoDor.Converters
{
    /// <summary>
    /// 다국어처리에서 단수, 복수에 따른 다른 문자열을 보여주는 Multi 컨버터
    /// </summary>
    public class LanguagePluralConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The binder can sit at any position. For example, values [binder, 3] and values [3,
            // binder] both work, and the first match wins.
            var binder = values.FirstOrDefault(v => v is IMvxPluralLanguageBinder) as IMvxPluralLanguageBinder;
            // Only a boxed int matches. A long or a numeric string is ignored, so the count ends
            // up null.
            var pluralCount = values.FirstOrDefault(v => v is int) as int?;
            var key = parameter as string;

            if (binder == null || pluralCount == null || key == null)
            {
                return null;
            }

            // With key "file" and count 3, this returns binder.GetPluralText("file", 3).
            return binder.GetPluralText(key, pluralCount.Value);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
