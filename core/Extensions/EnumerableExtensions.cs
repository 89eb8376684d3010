using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LannoDor.Core.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when the source is null or empty.
        /// </summary>
        public static bool None<T>(this IEnumerable<T> source) => source == null || !source.Any();

        /// <summary>
        /// True when the source is null or no item matches.
        /// </summary>
        public static bool None<T>(this IEnumerable<T> source, Func<T, bool> predicate) => source == null || !source.Any(predicate);

        /// <summary>
        /// Runs the action on every item at once (not deferred) and gives the items back.
        /// </summary>
        public static IEnumerable<T> Do<T>(this IEnumerable<T> source, Action<T> action)
        {
            var items = source.ToList();
            foreach (var item in items)
                action(item);
            return items;
        }

        /// <summary>
        /// Starts the selector for every item, then waits for all; results keep the source order.
        /// </summary>
        public static async Task<IEnumerable<TResult>> SelectAsync<T, TResult>(this IEnumerable<T> source, Func<T, Task<TResult>> selector) =>
            await Task.WhenAll(source.Select(selector));
    }
}
