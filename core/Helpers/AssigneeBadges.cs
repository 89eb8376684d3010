using System.Collections;
using LannoDor.Core.Interfaces;

namespace LannoDor.Core.Helpers
{
    public static class AssigneeBadges
    {
        /// <summary>
        /// The initials of the first assignees, up to limit; when more are assigned, the last
        /// badge counts the rest ("+3").
        /// </summary>
        public static IEnumerable From(IEnumerable<IDropdownItem> assignees, int limit)
        {
            var names = assignees?.Select(a => a.Name).Where(n => !string.IsNullOrWhiteSpace(n)).ToList() ?? new List<string>();
            var shown = names.Count > limit ? limit - 1 : names.Count;
            var badges = names.Take(shown).Select(Initials).ToList();
            if (names.Count > shown)
                badges.Add($"+{names.Count - shown}");
            return badges;
        }

        private static string Initials(string name) =>
            string.Concat(name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Take(2).Select(w => char.ToUpperInvariant(w[0])));
    }
}
