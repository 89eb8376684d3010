// Stand-in for MvvmCross (not served here): text provider over a .resx ResourceManager.
using System.Globalization;
using System.Resources;
using MvvmCross.Localization;

namespace MvvmCross.Plugin.ResxLocalization;

public class MvxResxTextProvider : IMvxTextProvider
{
    private readonly ResourceManager _resourceManager;
    private CultureInfo _currentLanguage;

    public MvxResxTextProvider(ResourceManager resourceManager) => _resourceManager = resourceManager;

    /// <summary>The culture texts are read in; the current UI culture unless set.</summary>
    public CultureInfo CurrentLanguage
    {
        get => _currentLanguage ?? CultureInfo.CurrentUICulture;
        set => _currentLanguage = value;
    }

    public string GetText(string namespaceKey, string typeKey, string name) =>
        _resourceManager.GetString(MakeLookupKey(namespaceKey, typeKey, name), CurrentLanguage);

    public bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name)
    {
        textValue = GetText(namespaceKey, typeKey, name);
        return textValue != null;
    }

    protected virtual string MakeLookupKey(string namespaceKey, string typeKey, string name)
    {
        var key = string.IsNullOrEmpty(typeKey) ? name : $"{typeKey}.{name}";
        return string.IsNullOrEmpty(namespaceKey) ? key : $"{namespaceKey}.{key}";
    }
}
