using System.Collections.Generic;
using System.Linq;

namespace LannoDor.Client
{
    public static class SequenceExtensions
    {
        /// <summary>
        /// The sequence, or an empty one for null.
        /// </summary>
        public static IEnumerable<T> Safe<T>(this IEnumerable<T> source) => source ?? Enumerable.Empty<T>();
    }
}
