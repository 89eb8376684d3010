// Stand-in for MvvmCross (not served here): the Messenger plugin.
using MvvmCross.Base;

namespace MvvmCross.Plugin.Messenger;

public abstract class MvxMessage
{
    /// <summary>
    /// This stub accepts a null sender. MvvmCross's MvxMessage throws ArgumentNullException for
    /// one.
    /// </summary>
    protected MvxMessage(object sender) => Sender = sender;

    public object Sender { get; }
}

public enum MvxReference
{
    Weak,
    Strong
}

/// <summary>Keeps the delivery action alive (even for weak subscriptions) and unsubscribes on Dispose.</summary>
public sealed class MvxSubscriptionToken : IDisposable
{
    private Action _unsubscribe;
    private readonly object _deliveryAction;

    internal MvxSubscriptionToken(Guid id, Action unsubscribe, object deliveryAction)
    {
        Id = id;
        _unsubscribe = unsubscribe;
        _deliveryAction = deliveryAction;
    }

    public Guid Id { get; }

    public void Dispose() => Interlocked.Exchange(ref _unsubscribe, null)?.Invoke();
}

/// <summary>
/// MvvmCross's messenger interface also has tag and count queries and purge requests. This stub
/// interface has none of them.
/// </summary>
public interface IMvxMessenger
{
    /// <summary>Delivered on the publishing thread.</summary>
    MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

    /// <summary>Delivered on the main thread: inline when published there, else queued.</summary>
    MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

    MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

    void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;

    void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;

    bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage;
}

public class MvxMessengerHub : IMvxMessenger
{
    private readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions = new();

    /// <summary>
    /// The tag argument is dropped by every Subscribe method here, so nothing can read it back. In
    /// MvvmCross the tag is stored with the subscription and reported by the tag queries.
    /// </summary>
    public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
        where TMessage : MvxMessage => Add(deliveryAction, reference, action => action());

    public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
        where TMessage : MvxMessage => Add(deliveryAction, reference, action =>
        {
            if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher))
                dispatcher.ExecuteOnMainThreadAsync(action);
            else
                action();
        });

    public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
        where TMessage : MvxMessage => Add(deliveryAction, reference, action => Task.Run(action));

    public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage => Remove(typeof(TMessage), token.Id);

    /// <summary>Delivers to the subscribers of the message's type; weak subscribers whose action is gone are dropped.</summary>
    public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
    {
        var type = message.GetType();
        Subscription[] targets;
        lock (_subscriptions)
            targets = _subscriptions.TryGetValue(type, out var byId) ? byId.Values.ToArray() : Array.Empty<Subscription>();
        foreach (var subscription in targets)
        {
            var action = subscription.Action;
            if (action == null) Remove(type, subscription.Id);
            else subscription.Deliver(() => subscription.Invoke(action, message));
        }
    }

    public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage
    {
        lock (_subscriptions) return _subscriptions.TryGetValue(typeof(TMessage), out var byId) && byId.Count > 0;
    }

    private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, Action<Action> deliver)
    {
        var subscription = new Subscription(Guid.NewGuid(), deliveryAction, reference, deliver,
            (action, message) => ((Action<TMessage>)action)((TMessage)message));
        lock (_subscriptions)
        {
            if (!_subscriptions.TryGetValue(typeof(TMessage), out var byId)) _subscriptions[typeof(TMessage)] = byId = new();
            byId[subscription.Id] = subscription;
        }
        return new MvxSubscriptionToken(subscription.Id, () => Remove(typeof(TMessage), subscription.Id), deliveryAction);
    }

    private void Remove(Type type, Guid id)
    {
        lock (_subscriptions)
            if (_subscriptions.TryGetValue(type, out var byId)) byId.Remove(id);
    }

    private sealed class Subscription
    {
        private readonly object _strong;
        private readonly WeakReference _weak;

        public Subscription(Guid id, Delegate action, MvxReference reference, Action<Action> deliver, Action<object, object> invoke)
        {
            Id = id;
            Invoke = invoke;
            if (reference == MvxReference.Strong) _strong = action;
            else _weak = new WeakReference(action);
            Deliver = deliver;
        }

        public Guid Id { get; }
        public object Action => _strong ?? _weak.Target;
        public Action<Action> Deliver { get; }
        public Action<object, object> Invoke { get; }
    }
}

public class Plugin : IMvxPlugin
{
    public void Load() => Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
}
