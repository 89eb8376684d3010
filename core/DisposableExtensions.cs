using System;
using System.Reactive.Disposables;

namespace LannoDor
{
    /// <summary>
    /// In the root namespace, so every LannoDor namespace sees it without a using.
    /// </summary>
    public static class DisposableExtensions
    {
        /// <summary>
        /// Adds the item to the composite, which disposes it with the rest, and returns it.
        /// </summary>
        public static T DisposeWith<T>(this T item, CompositeDisposable composite) where T : IDisposable
        {
            composite.Add(item);
            return item;
        }
    }
}
