/*
 * Chooses which text source the base converter receives: the bound value if it is itself a
 * language binder, else a BaseViewModel's non-null TextSource, else the one registered in the Mvx
 * IoC container.
 */
using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.Localization;
using LannoDor.Core.ViewModels;

namespace LannoDor.Converters.MvxConverters;

public class MvxLanguageBinderAdapterConverter : MvxValueConverterToXamlValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is IMvxLanguageBinder binder)
            return base.Convert(binder, targetType, parameter, culture);

        // if there's a base view model just sub in those settings
        if ((value as BaseViewModel)?.TextSource is { } source)
            return base.Convert(source, targetType, parameter, culture);

        // Reached for null and every other value, and for view models whose TextSource is null.
        var languageBinder = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
        return base.Convert(languageBinder, targetType, parameter, culture);
    }
}
