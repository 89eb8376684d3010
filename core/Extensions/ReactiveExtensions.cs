using System;
using System.Reactive.Linq;
using LannoDor.Client;

namespace LannoDor.Core.Extensions
{
    public static class ReactiveExtensions
    {
        /// <summary>
        /// An error is logged and ends the sequence quietly, so a bare Subscribe() never throws.
        /// </summary>
        public static IObservable<T> LogException<T>(this IObservable<T> source) =>
            source.Catch<T, Exception>(ex =>
            {
                ex.LogException();
                return Observable.Empty<T>();
            });
    }
}
