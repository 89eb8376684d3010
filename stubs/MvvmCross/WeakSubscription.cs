// Stand-in for MvvmCross (not served here): event subscriptions that hold the handler's target weakly.
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;

namespace MvvmCross.WeakSubscription;

public static class MvxWeakSubscriptionExtensions
{
    /// <summary>Calls the handler when propertyName changes (or all properties do); Dispose unsubscribes.</summary>
    public static IDisposable WeakSubscribe(this INotifyPropertyChanged source, string propertyName, EventHandler<PropertyChangedEventArgs> handler) =>
        new MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>(
            source, handler, (s, h) => s.PropertyChanged += h.Invoke, (s, h) => s.PropertyChanged -= h.Invoke,
            e => string.IsNullOrEmpty(e.PropertyName) || propertyName == null || e.PropertyName == propertyName);

    public static IDisposable WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler) =>
        source.WeakSubscribe(null, handler);

    public static IDisposable WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler) =>
        new MvxWeakEventSubscription<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>(
            source, handler, (s, h) => s.CollectionChanged += h.Invoke, (s, h) => s.CollectionChanged -= h.Invoke, _ => true);
}

internal sealed class MvxWeakEventSubscription<TSource, TArgs> : IDisposable where TSource : class
{
    private readonly WeakReference<TSource> _source;
    private readonly WeakReference _target;
    private readonly MethodInfo _method;
    private readonly EventHandler<TArgs> _staticHandler;
    private readonly Func<TArgs, bool> _filter;
    private readonly Action<TSource, EventHandler<TArgs>> _remove;
    private readonly EventHandler<TArgs> _ownHandler;

    public MvxWeakEventSubscription(TSource source, EventHandler<TArgs> handler, Action<TSource, EventHandler<TArgs>> add,
        Action<TSource, EventHandler<TArgs>> remove, Func<TArgs, bool> filter)
    {
        _source = new WeakReference<TSource>(source);
        if (handler.Target == null) _staticHandler = handler;
        else
        {
            _target = new WeakReference(handler.Target);
            _method = handler.Method;
        }
        _filter = filter;
        _remove = remove;
        _ownHandler = OnEvent;
        add(source, _ownHandler);
    }

    private void OnEvent(object sender, TArgs e)
    {
        if (!_filter(e)) return;
        if (_staticHandler != null)
        {
            _staticHandler(sender, e);
            return;
        }
        var target = _target.Target;
        if (target == null) Dispose();
        else ((EventHandler<TArgs>)Delegate.CreateDelegate(typeof(EventHandler<TArgs>), target, _method))(sender, e);
    }

    public void Dispose()
    {
        if (_source.TryGetTarget(out var source)) _remove(source, _ownHandler);
    }
}
