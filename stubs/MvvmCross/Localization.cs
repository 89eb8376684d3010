// Stand-in for MvvmCross (not served here): localized text lookup.
using System.Globalization;
using MvvmCross.Converters;

namespace MvvmCross.Localization;

public interface IMvxTextProvider
{
    /// <summary>The text for name (prefixed by "typeKey." and "namespaceKey." when given); null when missing.</summary>
    string GetText(string namespaceKey, string typeKey, string name);

    bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name);
}

public interface IMvxLanguageBinder
{
    string GetText(string entryKey);
    string GetText(string entryKey, params object[] args);
}

public class MvxLanguageBinder : IMvxLanguageBinder
{
    private readonly string _namespaceName;
    private readonly string _typeName;
    private IMvxTextProvider _textProvider;

    public MvxLanguageBinder(string namespaceName = null, string typeName = null)
    {
        _namespaceName = namespaceName;
        _typeName = typeName;
    }

    protected IMvxTextProvider TextProvider => _textProvider ??= Mvx.IoCProvider.Resolve<IMvxTextProvider>();

    public virtual string GetText(string entryKey) => TextProvider.GetText(_namespaceName, _typeName, entryKey);

    public virtual string GetText(string entryKey, params object[] args)
    {
        var format = GetText(entryKey);
        return format == null || args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args);
    }
}

/// <summary>Converts a language binder to the text for the converter parameter.</summary>
public class MvxLanguageConverter : MvxValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is IMvxLanguageBinder binder && parameter != null ? binder.GetText(parameter.ToString()) : null;
}
