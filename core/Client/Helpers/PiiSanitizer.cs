using System.Text.RegularExpressions;

namespace LannoDor.Client.Helpers
{
    /// <summary>
    /// Masks personal data (e-mail addresses and phone numbers) in text leaving the app.
    /// </summary>
    public static class PiiSanitizer
    {
        private static readonly Regex Email = new(@"[\w.+-]+@[\w-]+(\.[\w-]+)+", RegexOptions.Compiled);
        private static readonly Regex Phone = new(@"\+?\d[\d .()-]{6,}\d", RegexOptions.Compiled);

        public static string SanitizeText(string text) =>
            string.IsNullOrEmpty(text) ? text : Phone.Replace(Email.Replace(text, "[email]"), "[phone]");
    }
}
