// Stand-in for MvvmCross's weak subscriptions, as MvvmCross's Android platform uses them (MvvmCross.WeakSubscription and its Android part,
// MvvmCross.Platforms.Android.WeakSubscription): an event subscription that does not keep the
// subscriber alive and is ended by Dispose.
using System;
using System.ComponentModel;
using System.Reflection;

namespace MvvmCross.WeakSubscription
{
    /// <summary>Calls the handler while its target lives; the source holds only a weak reference to it.</summary>
    public abstract class MvxWeakEventSubscription<TSource, TEventArgs> : IDisposable where TSource : class
    {
        private readonly WeakReference<TSource> _source;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly bool _isStatic;
        private bool _subscribed;

        protected MvxWeakEventSubscription(TSource source, Delegate handler)
        {
            _source = new WeakReference<TSource>(source ?? throw new ArgumentNullException(nameof(source)));
            _isStatic = handler.Target == null;
            _target = new WeakReference(handler.Target);
            _method = handler.Method;
        }

        protected abstract Delegate CreateEventHandler();
        protected abstract void AddEventHandler(TSource source, Delegate eventHandler);
        protected abstract void RemoveEventHandler(TSource source, Delegate eventHandler);

        private Delegate _ourHandler;

        protected void Subscribe()
        {
            if (_subscribed || !_source.TryGetTarget(out var source)) return;
            _ourHandler = CreateEventHandler();
            AddEventHandler(source, _ourHandler);
            _subscribed = true;
        }

        protected void OnSourceEvent(object sender, TEventArgs e)
        {
            var target = _target.Target;
            // A handler with no target, such as a static method, is invoked on every event in this
            // stub; MvvmCross instead invokes the handler only while its target is alive and
            // otherwise removes the subscription, so a targetless handler ends its subscription at
            // the first event.
            if (!_isStatic && target == null)
            {
                Dispose();
                return;
            }
            _method.Invoke(_isStatic ? null : target, new[] { sender, (object)e });
        }

        public void Dispose()
        {
            if (!_subscribed) return;
            if (_source.TryGetTarget(out var source))
                RemoveEventHandler(source, _ourHandler);
            _subscribed = false;
        }
    }

    public class MvxNotifyPropertyChangedEventSubscription : MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
    {
        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : base(source, targetEventHandler)
        {
            Subscribe();
        }

        protected override Delegate CreateEventHandler() => new PropertyChangedEventHandler(OnSourceEvent);

        protected override void AddEventHandler(INotifyPropertyChanged source, Delegate eventHandler)
            => source.PropertyChanged += (PropertyChangedEventHandler)eventHandler;

        protected override void RemoveEventHandler(INotifyPropertyChanged source, Delegate eventHandler)
            => source.PropertyChanged -= (PropertyChangedEventHandler)eventHandler;
    }

    /// <summary>A weak subscription to the event of that name (EventHandler&lt;TEventArgs&gt; or EventHandler).</summary>
    public class MvxNamedEventSubscription<TEventArgs> : MvxWeakEventSubscription<object, TEventArgs>
    {
        private readonly EventInfo _eventInfo;

        public MvxNamedEventSubscription(object source, string eventName, EventHandler<TEventArgs> targetEventHandler)
            : base(source, targetEventHandler)
        {
            _eventInfo = source.GetType().GetEvent(eventName)
                         ?? throw new ArgumentException($"Event {eventName} not found on {source.GetType().Name}");
            Subscribe();
        }

        protected override Delegate CreateEventHandler()
        {
            var handler = new EventHandler<TEventArgs>(OnSourceEvent);
            return _eventInfo.EventHandlerType == typeof(EventHandler<TEventArgs>)
                ? handler
                : Delegate.CreateDelegate(_eventInfo.EventHandlerType, handler.Target, handler.Method);
        }

        protected override void AddEventHandler(object source, Delegate eventHandler) => _eventInfo.AddEventHandler(source, eventHandler);

        protected override void RemoveEventHandler(object source, Delegate eventHandler) => _eventInfo.RemoveEventHandler(source, eventHandler);
    }

    public static class MvxWeakSubscriptionExtensions
    {
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source,
            EventHandler<PropertyChangedEventArgs> eventHandler)
            => new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);
    }
}

namespace MvvmCross.Platforms.Android.WeakSubscription
{
    using MvvmCross.WeakSubscription;

    public static class MvxAndroidWeakSubscriptionExtensions
    {
        public static MvxNamedEventSubscription<TEventArgs> WeakSubscribe<TSource, TEventArgs>(this TSource source,
            string eventName, EventHandler<TEventArgs> eventHandler) where TSource : class
            => new MvxNamedEventSubscription<TEventArgs>(source, eventName, eventHandler);
    }
}
