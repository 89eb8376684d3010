using System.Reactive.Linq;

namespace LannoDor
{
    public static class ObservableExtensions
    {
        /// <summary>
        /// Each value starts a new inner stream and disposes the previous one (Select + Switch).
        /// </summary>
        public static IObservable<TResult> SelectManyDisposePrevious<TSource, TResult>(this IObservable<TSource> source,
            Func<TSource, IObservable<TResult>> selector) => source.Select(selector).Switch();
    }
}
