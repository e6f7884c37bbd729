// Stand-in for MvvmCross's binding targets (MvvmCross.Binding, MvvmCross.Binding.Bindings.Target and
// .Construction), part of what MvvmCross's Android platform brings: the binding modes, the target
// binding bases that custom bindings derive from, and the registry that maps a (view type, name)
// pair to the factory that builds the target binding.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetValueType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        void SubscribeToEvents();
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    /// <summary>Base of every target binding: holds the target and raises ValueChanged for two-way bindings.</summary>
    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        protected MvxTargetBinding(object target)
        {
            Target = target;
        }

        protected object Target { get; private set; }

        public abstract Type TargetValueType { get; }

        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public abstract void SetValue(object value);

        public virtual void SubscribeToEvents()
        {
        }

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        protected virtual void FireValueChanged(object newValue)
            => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
                Target = null;
        }
    }

    /// <summary>A typed target binding: the value is cast to TValue (null to its default) before SetValue.</summary>
    public abstract class MvxTargetBinding<TTarget, TValue> : MvxTargetBinding where TTarget : class
    {
        protected MvxTargetBinding(TTarget target)
            : base(target)
        {
        }

        protected new TTarget Target => base.Target as TTarget;

        public override Type TargetValueType => typeof(TValue);

        public override void SetValue(object value)
        {
            if (value == MvxBindingConstant.UnsetValue || value == MvxBindingConstant.DoNothing)
                return;
            if (Target == null)
                return;
            SetValue(MvxBindingValue.ConvertTo<TValue>(value));
        }

        protected abstract void SetValue(TValue value);

        protected void FireValueChanged(TValue newValue) => base.FireValueChanged(newValue);
    }

    /// <summary>A target binding that skips UnsetValue / DoNothing and a missing target, then sets the value.</summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        protected MvxConvertingTargetBinding(object target)
            : base(target)
        {
        }

        public override void SetValue(object value)
        {
            if (value == MvxBindingConstant.DoNothing)
                return;
            if (value == MvxBindingConstant.UnsetValue)
                value = null;
            var target = Target;
            if (target == null)
                return;
            SetValueImpl(target, MvxBindingValue.ConvertTo(value, TargetValueType));
        }

        protected abstract void SetValueImpl(object target, object value);
    }

    /// <summary>Binds a property of the target, found by reflection.</summary>
    public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
    {
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : base(target)
        {
            TargetPropertyInfo = targetPropertyInfo;
        }

        protected PropertyInfo TargetPropertyInfo { get; }

        public override Type TargetValueType => TargetPropertyInfo?.PropertyType ?? typeof(object);

        protected override void SetValueImpl(object target, object value)
        {
            if (TargetPropertyInfo == null || !TargetPropertyInfo.CanWrite)
                return;
            TargetPropertyInfo.SetValue(target, value);
        }
    }

    /// <summary>A property with a "&lt;Name&gt;Changed" event: two-way by default, the event sends the new value back.</summary>
    public class MvxWithEventPropertyInfoTargetBinding : MvxPropertyInfoTargetBinding
    {
        private readonly EventInfo _changedEvent;
        private Delegate _handler;

        public MvxWithEventPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo, EventInfo changedEvent)
            : base(target, targetPropertyInfo)
        {
            _changedEvent = changedEvent;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        public override void SubscribeToEvents()
        {
            if (_handler != null || Target == null)
                return;
            var parameters = _changedEvent.EventHandlerType.GetMethod("Invoke").GetParameters();
            if (parameters.Length != 2)
                return;
            var method = typeof(MvxWithEventPropertyInfoTargetBinding).GetMethod(nameof(OnChanged), BindingFlags.Instance | BindingFlags.NonPublic)
                .MakeGenericMethod(parameters[1].ParameterType);
            _handler = Delegate.CreateDelegate(_changedEvent.EventHandlerType, this, method);
            _changedEvent.AddEventHandler(Target, _handler);
        }

        private void OnChanged<TArgs>(object sender, TArgs args)
        {
            var target = Target;
            if (target != null)
                FireValueChanged(TargetPropertyInfo.GetValue(target));
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _handler != null && Target != null)
                _changedEvent.RemoveEventHandler(Target, _handler);
            base.Dispose(isDisposing);
        }
    }

    public class MvxPropertyInfoTargetBinding<T> : MvxPropertyInfoTargetBinding where T : class
    {
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : base(target, targetPropertyInfo)
        {
        }

        protected T View => Target as T;
    }

    /// <summary>Binds an ICommand to an event of the target: raising the event executes the command.</summary>
    public class MvxEventInfoTargetBinding : MvxTargetBinding
    {
        private readonly EventInfo _eventInfo;
        private readonly Delegate _handler;
        private ICommand _command;

        public MvxEventInfoTargetBinding(object target, EventInfo eventInfo)
            : base(target)
        {
            _eventInfo = eventInfo;
            var invoke = eventInfo.EventHandlerType.GetMethod("Invoke");
            var parameters = invoke.GetParameters();
            var method = GetType().GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            if (parameters.Length == 2 && invoke.ReturnType == typeof(void))
            {
                var generic = typeof(MvxEventInfoTargetBinding).GetMethod(nameof(OnEventArgs), BindingFlags.Instance | BindingFlags.NonPublic)
                    .MakeGenericMethod(parameters[1].ParameterType);
                _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, generic);
            }
            else if (parameters.Length == 0 && invoke.ReturnType == typeof(void))
            {
                _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, method);
            }
            if (_handler != null)
                _eventInfo.AddEventHandler(target, _handler);
        }

        public object CommandParameter { get; set; }

        public override Type TargetValueType => typeof(ICommand);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override void SetValue(object value) => _command = value as ICommand;

        private void OnEvent() => Execute();

        private void OnEventArgs<TArgs>(object sender, TArgs args) => Execute();

        private void Execute()
        {
            var command = _command;
            if (command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _handler != null && Target != null)
                _eventInfo.RemoveEventHandler(Target, _handler);
            base.Dispose(isDisposing);
        }
    }

    /// <summary>Conversions between the source's value and the type a target expects.</summary>
    public static class MvxBindingValue
    {
        public static T ConvertTo<T>(object value) => (T)ConvertTo(value, typeof(T));

        public static object ConvertTo(object value, Type type)
        {
            if (type == null || type == typeof(object))
                return value;
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (value is Java.Lang.Object javaObject && javaObject.Value != null && type.IsInstanceOfType(javaObject.Value))
                return javaObject.Value;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return value.ToString();
            if (type == typeof(Java.Lang.ICharSequence) || type == typeof(Java.Lang.Object))
                return new Java.Lang.String(value.ToString());
            try
            {
                if (underlying.IsEnum)
                    return value is string text ? Enum.Parse(underlying, text, true) : Enum.ToObject(underlying, value);
                if (value is IConvertible)
                    return System.Convert.ChangeType(value, underlying, System.Globalization.CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
            }
            // Implicit conversion operators (e.g. int to Android.Graphics.Color).
            var op = underlying.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => (m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == underlying
                    && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (op != null)
                return op.Invoke(null, new[] { value });
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public class MvxTypeAndNamePair
    {
        public MvxTypeAndNamePair(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; }
        public string Name { get; }
    }

    public interface IMvxTargetBindingFactory
    {
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public interface IMvxPluginTargetBindingFactory : IMvxTargetBindingFactory
    {
        IEnumerable<MvxTypeAndNamePair> SupportedTypes { get; }
    }

    public interface IMvxTargetBindingFactoryRegistry : IMvxTargetBindingFactory
    {
        void RegisterFactory(IMvxPluginTargetBindingFactory factory);
    }

    /// <summary>Builds a custom target binding for targets of type TTarget under a made-up property name.</summary>
    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        private readonly string _targetFakePropertyName;
        private readonly Func<TTarget, IMvxTargetBinding> _targetBindingCreator;

        public MvxCustomBindingFactory(string targetFakePropertyName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
        {
            _targetFakePropertyName = targetFakePropertyName;
            _targetBindingCreator = targetBindingCreator;
        }

        public IEnumerable<MvxTypeAndNamePair> SupportedTypes
        {
            get { yield return new MvxTypeAndNamePair(typeof(TTarget), _targetFakePropertyName); }
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
            => target is TTarget typed ? _targetBindingCreator(typed) : null;
    }

    /// <summary>Builds a binding of the given type (constructed from the target and the named property) for one (type, name) pair.</summary>
    public class MvxSimplePropertyInfoTargetBindingFactory : IMvxPluginTargetBindingFactory
    {
        private readonly Type _bindingType;
        private readonly Type _targetType;
        private readonly string _targetName;

        public MvxSimplePropertyInfoTargetBindingFactory(Type bindingType, Type targetType, string targetName)
        {
            _bindingType = bindingType;
            _targetType = targetType;
            _targetName = targetName;
        }

        public IEnumerable<MvxTypeAndNamePair> SupportedTypes
        {
            get { yield return new MvxTypeAndNamePair(_targetType, _targetName); }
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            if (target == null)
                return null;
            var property = target.GetType().GetProperty(targetName, BindingFlags.Public | BindingFlags.Instance);
            foreach (var constructor in _bindingType.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                if (parameters.Length == 2 && parameters[0].ParameterType.IsInstanceOfType(target)
                    && parameters[1].ParameterType == typeof(PropertyInfo))
                    return (IMvxTargetBinding)constructor.Invoke(new object[] { target, property });
                if (parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(target))
                    return (IMvxTargetBinding)constructor.Invoke(new[] { target });
            }
            return null;
        }
    }

    /// <summary>
    /// The registry of target binding factories. A binding for (target, name) comes from the factory
    /// registered for the target's type (or a base type or interface) and that name; failing that, a
    /// public event of that name binds a command, and a public property of that name binds by
    /// reflection (two-way when the target has a "&lt;Name&gt;Changed" event).
    /// </summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly Dictionary<(Type, string), IMvxPluginTargetBindingFactory> _factories =
            new Dictionary<(Type, string), IMvxPluginTargetBindingFactory>();

        /// <summary>
        /// In this stub the first factory registered for a (type, name) pair is kept and later ones
        /// are ignored, unlike MvvmCross's registry, which stores each factory under its pair so
        /// that a later registration replaces an earlier one.
        /// </summary>
        public void RegisterFactory(IMvxPluginTargetBindingFactory factory)
        {
            foreach (var supported in factory.SupportedTypes)
                // The first registration wins, so the app's own (registered before the base ones) take precedence.
                if (!_factories.ContainsKey((supported.Type, supported.Name)))
                    _factories[(supported.Type, supported.Name)] = factory;
        }

        public bool TryGetFactory(Type targetType, string name, out IMvxPluginTargetBindingFactory factory)
        {
            for (var type = targetType; type != null; type = type.BaseType)
                if (_factories.TryGetValue((type, name), out factory))
                    return true;
            foreach (var face in targetType.GetInterfaces())
                if (_factories.TryGetValue((face, name), out factory))
                    return true;
            factory = null;
            return false;
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            if (target == null || string.IsNullOrEmpty(targetName))
                return null;
            if (TryGetFactory(target.GetType(), targetName, out var factory))
            {
                var binding = factory.CreateBinding(target, targetName);
                if (binding != null)
                    return binding;
            }

            var eventInfo = target.GetType().GetEvent(targetName, BindingFlags.Public | BindingFlags.Instance);
            if (eventInfo != null)
                return new MvxEventInfoTargetBinding(target, eventInfo);

            var property = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.Name == targetName && p.GetIndexParameters().Length == 0)
                .OrderBy(p => p.DeclaringType == target.GetType() ? 0 : 1)
                .FirstOrDefault();
            if (property != null)
            {
                var changed = target.GetType().GetEvent(targetName + "Changed", BindingFlags.Public | BindingFlags.Instance);
                return changed != null
                    ? new MvxWithEventPropertyInfoTargetBinding(target, property, changed)
                    : new MvxPropertyInfoTargetBinding(target, property);
            }
            return null;
        }
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TView>(this IMvxTargetBindingFactoryRegistry registry,
            string customName, Func<TView, IMvxTargetBinding> creator) where TView : class
            => registry.RegisterFactory(new MvxCustomBindingFactory<TView>(customName, creator));

        public static void RegisterPropertyInfoBindingFactory(this IMvxTargetBindingFactoryRegistry registry,
            Type bindingType, Type targetType, string targetName)
            => registry.RegisterFactory(new MvxSimplePropertyInfoTargetBindingFactory(bindingType, targetType, targetName));
    }
}
