/*
 * Wraps a string converter parameter in braces before handing it to the base converter, e.g.
 * "Date" becomes "{Date}"; any other parameter passes through unchanged.
 */
using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.Localization;

namespace LannoDor.Converters.MvxConverters;

public class MvxDateLocalizationConverter : MvxValueConverterToXamlValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (!(parameter is string paramString))
            return base.Convert(value, targetType, parameter, culture);

        paramString = $"{{{paramString}}}";
        return base.Convert(value, targetType, paramString, culture);
    }
}
