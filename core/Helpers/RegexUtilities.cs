using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace LannoDor.Core.Helpers
{
    public static class RegexUtilities
    {
        /// <summary>
        /// The first match of any of the terms in text; NextMatch gives the others. Accents are
        /// removed one character for one, so the indices of a match are those of the original text.
        /// </summary>
        public static Match GetTextHighlightMatchIterator(string text, IEnumerable<string> terms, bool ignoreDiacritics, bool ignoreCase)
        {
            string Prepare(string value) => ignoreDiacritics ? RemoveDiacritics(value) : value;
            var alternatives = terms.Where(term => !string.IsNullOrEmpty(term)).Select(term => Regex.Escape(Prepare(term))).ToList();
            var pattern = alternatives.Count == 0 ? "(?!)" : string.Join("|", alternatives);
            return Regex.Match(Prepare(text ?? string.Empty), pattern, ignoreCase ? RegexOptions.IgnoreCase | RegexOptions.CultureInvariant : RegexOptions.None);
        }

        private static string RemoveDiacritics(string value)
        {
            var builder = new StringBuilder(value.Length);
            foreach (var character in value)
            {
                builder.Append(char.IsSurrogate(character) ? character : character.ToString().Normalize(NormalizationForm.FormD)[0]);
            }

            return builder.ToString();
        }
    }
}
