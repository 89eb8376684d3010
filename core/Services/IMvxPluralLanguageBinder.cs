namespace LannoDor.Core.Services
{
    /// <summary>
    /// Localized text that depends on a count (singular or plural form).
    /// </summary>
    public interface IMvxPluralLanguageBinder
    {
        string GetPluralText(string key, int count);
    }
}
