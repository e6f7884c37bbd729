// Stand-in for the MvvmCross Messenger plugin (MvvmCross.Plugin.Messenger): publish/subscribe of
// typed messages. A subscription lasts while its token is kept (weak by default) or until Unsubscribe
// or the token's Dispose.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.Plugin.Messenger
{
    public enum MvxReference
    {
        Weak,
        Strong
    }

    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; private set; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _disposeMe;
        // Held only to keep the subscribed action alive while the token is.
        private readonly object[] _dependentObjects;

        public MvxSubscriptionToken(Guid id, Action disposeMe, params object[] dependentObjects)
        {
            Id = id;
            _disposeMe = disposeMe;
            _dependentObjects = dependentObjects;
        }

        public Guid Id { get; private set; }

        public void Dispose() => _disposeMe?.Invoke();
    }

    /// <summary>
    /// This stub's interface has only subscribe, unsubscribe and generic publish. MvvmCross's
    /// IMvxMessenger also offers subscription counts, tag queries, publishing by runtime type and
    /// purge requests.
    /// </summary>
    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private enum Delivery
        {
            Inline,
            MainThread,
            ThreadPool
        }

        private sealed class Subscription
        {
            private readonly Delegate _strong;
            private readonly WeakReference<Delegate> _weak;

            public Subscription(Guid id, Delegate action, MvxReference reference, Delivery delivery, string tag)
            {
                Id = id;
                Delivery = delivery;
                Tag = tag;
                if (reference == MvxReference.Strong)
                    _strong = action;
                else
                    _weak = new WeakReference<Delegate>(action);
            }

            public Guid Id { get; }
            public Delivery Delivery { get; }
            public string Tag { get; }

            public Delegate Action
            {
                get
                {
                    if (_strong != null) return _strong;
                    return _weak.TryGetTarget(out var action) ? action : null;
                }
            }
        }

        private readonly object _lock = new object();
        private readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions =
            new Dictionary<Type, Dictionary<Guid, Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, Delivery.Inline, tag);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, Delivery.MainThread, tag);

        public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, Delivery.ThreadPool, tag);

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, Delivery delivery, string tag)
            where TMessage : MvxMessage
        {
            if (deliveryAction == null) throw new ArgumentNullException(nameof(deliveryAction));

            var id = Guid.NewGuid();
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var forType))
                    _subscriptions[typeof(TMessage)] = forType = new Dictionary<Guid, Subscription>();
                // Adding here, and removing in Unsubscribe, publishes no
                // MvxSubscriberChangeMessage, unlike MvvmCross's hub, which announces each change
                // in the number of subscribers for a message type.
                forType[id] = new Subscription(id, deliveryAction, reference, delivery, tag);
            }
            return new MvxSubscriptionToken(id, () => Unsubscribe(typeof(TMessage), id), deliveryAction);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
        {
            if (subscriptionToken == null) return;
            Unsubscribe(typeof(TMessage), subscriptionToken.Id);
        }

        private void Unsubscribe(Type messageType, Guid id)
        {
            lock (_lock)
            {
                if (_subscriptions.TryGetValue(messageType, out var forType))
                {
                    forType.Remove(id);
                    if (forType.Count == 0)
                        _subscriptions.Remove(messageType);
                }
            }
        }

        /// <summary>Delivers the message to every live subscription for TMessage; dead weak ones are purged.</summary>
        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null) throw new ArgumentNullException(nameof(message));

            var messageType = typeof(TMessage);
            List<(Subscription subscription, Delegate action)> targets;
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(messageType, out var forType))
                    return;
                targets = new List<(Subscription, Delegate)>();
                foreach (var subscription in forType.Values.ToList())
                {
                    var action = subscription.Action;
                    if (action == null)
                        forType.Remove(subscription.Id);
                    else
                        targets.Add((subscription, action));
                }
            }

            foreach (var (subscription, action) in targets)
            {
                switch (subscription.Delivery)
                {
                    case Delivery.ThreadPool:
                        Task.Run(() => Invoke(action, message));
                        break;
                    case Delivery.MainThread:
                        var provider = Mvx.IoCProvider;
                        if (provider != null && provider.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher))
                            dispatcher.ExecuteOnMainThreadAsync(() => Invoke(action, message), false);
                        else
                            Invoke(action, message);
                        break;
                    default:
                        Invoke(action, message);
                        break;
                }
            }
        }

        private static void Invoke(Delegate action, object message)
        {
            try
            {
                action.DynamicInvoke(message);
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
