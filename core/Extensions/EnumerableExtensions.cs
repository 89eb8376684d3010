using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LannoDor.Core.Extensions
{
    public static class EnumerableExtensions
    {
        public static bool None<T>(this IEnumerable<T> source) => !source.Any();

        /// <summary>
        /// Runs the action on every item at once (not deferred).
        /// </summary>
        public static void Do<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>
        /// Starts the selector for every item, then waits for all; results keep the source order.
        /// </summary>
        public static async Task<IEnumerable<TResult>> SelectAsync<T, TResult>(this IEnumerable<T> source, Func<T, Task<TResult>> selector) =>
            await Task.WhenAll(source.Select(selector));
    }
}
