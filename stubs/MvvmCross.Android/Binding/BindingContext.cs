// Stand-in for MvvmCross's binding context and fluent binding sets (MvvmCross.Binding.BindingContext,
// MvvmCross.Binding.Bindings), part of what MvvmCross's Android platform brings: a view owns a
// binding context whose DataContext (the view model) feeds every binding applied through a binding
// set; a binding copies the source value (through its converter) to the target, follows
// INotifyPropertyChanged, and writes back for two-way targets.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using MvvmCross.Binding.Bindings.Source;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }

    public interface IMvxBindingContext : IMvxDataConsumer
    {
        event EventHandler DataContextChanged;
        void RegisterBinding(object target, IMvxUpdateableBinding binding);
        void DelayBind(Action action);
        void ClearBindings(object target);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public interface IMvxUpdateableBinding : IDisposable
    {
        object DataContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<(object Target, IMvxUpdateableBinding Binding)> _bindings = new List<(object, IMvxUpdateableBinding)>();
        private readonly List<Action> _delayedActions = new List<Action>();
        private object _dataContext;

        public MvxBindingContext(object dataContext = null)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value))
                    return;
                _dataContext = value;
                OnDataContextChange();
            }
        }

        protected virtual void OnDataContextChange()
        {
            if (_dataContext != null && _delayedActions.Count > 0)
            {
                var actions = _delayedActions.ToList();
                _delayedActions.Clear();
                foreach (var action in actions)
                    action();
            }
            foreach (var (_, binding) in _bindings.ToList())
                binding.DataContext = _dataContext;
            DataContextChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Runs the action once a data context is there: at once if it already is.</summary>
        public virtual void DelayBind(Action action)
        {
            if (_dataContext != null)
                action();
            else
                _delayedActions.Add(action);
        }

        public virtual void RegisterBinding(object target, IMvxUpdateableBinding binding)
        {
            _bindings.Add((target, binding));
        }

        public virtual void ClearBindings(object target)
        {
            foreach (var entry in _bindings.Where(b => ReferenceEquals(b.Target, target)).ToList())
            {
                entry.Binding.Dispose();
                _bindings.Remove(entry);
            }
        }

        public virtual void ClearAllBindings()
        {
            foreach (var (_, binding) in _bindings.ToList())
                binding.Dispose();
            _bindings.Clear();
            _delayedActions.Clear();
        }

        /// <summary>The number of live bindings (for hosts that check what a screen bound).</summary>
        public int BindingCount => _bindings.Count;
    }

    /// <summary>Everything one binding needs: target, target property, source path, converter, mode.</summary>
    public class MvxBindingDescription
    {
        public object Target { get; set; }
        public string TargetName { get; set; }
        public Func<object, string> TargetNameProvider { get; set; }
        public string SourcePath { get; set; }
        public IMvxValueConverter Converter { get; set; }
        public string ConverterName { get; set; }
        public object ConverterParameter { get; set; }
        public object FallbackValue { get; set; }
        public bool HasCommandParameter { get; set; }
        public object CommandParameter { get; set; }
        public MvxBindingMode Mode { get; set; }
        public object Source { get; set; }
    }

    /// <summary>Runs one binding between a data context (through a source path) and a target binding.</summary>
    public class MvxFullBinding : IMvxUpdateableBinding
    {
        private readonly MvxBindingDescription _description;
        private readonly MvxSourcePathObserver _source;
        private readonly IMvxTargetBinding _target;
        private readonly MvxBindingMode _mode;
        private object _dataContext;
        private bool _updatingSource;

        /// <summary>
        /// Real MvvmCross builds a full binding from an MvxBindingRequest and finds the target
        /// factory itself, but this stub takes the description and the factory registry from its
        /// caller.
        /// </summary>
        public MvxFullBinding(MvxBindingDescription description, IMvxTargetBindingFactory factory)
        {
            _description = description;
            var targetName = description.TargetName ?? MvxDefaultBindingNames.For(description.Target);
            var (target, name) = ResolveTargetPath(description.Target, targetName);
            _target = factory.CreateBinding(target, name);
            if (_target == null)
                Trace.WriteLine($"MvxBind: no target binding for {name} on {target?.GetType().Name}");

            _mode = description.Mode == MvxBindingMode.Default
                ? _target?.DefaultMode ?? MvxBindingMode.OneWay
                : description.Mode;
            if (_mode == MvxBindingMode.Default)
                _mode = MvxBindingMode.OneWay;

            _source = new MvxSourcePathObserver(description.SourcePath,
                _mode == MvxBindingMode.OneWay || _mode == MvxBindingMode.TwoWay);
            _source.Changed += (s, e) => UpdateTarget();

            if (_target != null && (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource))
            {
                _target.SubscribeToEvents();
                _target.ValueChanged += OnTargetValueChanged;
            }
        }

        public IMvxTargetBinding TargetBinding => _target;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                _source.Root = _description.Source ?? value;
                if (_mode != MvxBindingMode.OneWayToSource)
                    UpdateTarget();
            }
        }

        private static (object Target, string Name) ResolveTargetPath(object target, string targetName)
        {
            if (targetName == null || !targetName.Contains("."))
                return (target, targetName);
            var parts = targetName.Split('.');
            object current = target;
            for (var i = 0; i < parts.Length - 1 && current != null; i++)
                current = current.GetType().GetProperty(parts[i])?.GetValue(current);
            return (current, parts[parts.Length - 1]);
        }

        private void UpdateTarget()
        {
            if (_target == null || _updatingSource)
                return;
            object value;
            if (!_source.TryGetValue(out value))
                value = _description.FallbackValue ?? MvxBindingConstant.UnsetValue;
            else if (_description.Converter != null)
                value = _description.Converter.Convert(value, _target.TargetValueType, _description.ConverterParameter, CultureInfo.CurrentUICulture);

            if (value == MvxBindingConstant.DoNothing)
                return;
            if (value == MvxBindingConstant.UnsetValue)
                value = _description.FallbackValue;
            if (_description.HasCommandParameter && value is ICommand command)
                value = new MvxWrappingCommand(command, _description.CommandParameter);
            _target.SetValue(value);
        }

        private void OnTargetValueChanged(object sender, MvxTargetChangedEventArgs args)
        {
            var value = args.Value;
            if (_description.Converter != null)
                value = _description.Converter.ConvertBack(value, _source.ValueType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
            if (value == MvxBindingConstant.DoNothing || value == MvxBindingConstant.UnsetValue)
                return;
            _updatingSource = true;
            try
            {
                _source.SetValue(value);
            }
            finally
            {
                _updatingSource = false;
            }
        }

        public void Dispose()
        {
            _source.Dispose();
            if (_target != null)
            {
                _target.ValueChanged -= OnTargetValueChanged;
                _target.Dispose();
            }
        }
    }

    /// <summary>Executes the bound command with the parameter given to CommandParameter(...).</summary>
    public class MvxWrappingCommand : ICommand
    {
        private readonly ICommand _wrapped;
        private readonly object _parameter;

        public MvxWrappingCommand(ICommand wrapped, object parameter)
        {
            _wrapped = wrapped;
            _parameter = parameter;
        }

        public event EventHandler CanExecuteChanged
        {
            add => _wrapped.CanExecuteChanged += value;
            remove => _wrapped.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => _wrapped.CanExecute(_parameter);

        public void Execute(object parameter) => _wrapped.Execute(_parameter);
    }

    /// <summary>The property a binding uses when none is named with For(...).</summary>
    public static class MvxDefaultBindingNames
    {
        /// <summary>
        /// Real MvvmCross looks default target names up by view type in a registry that the Android
        /// setup fills and apps can extend, but this stub fixes them in the switch below, and a
        /// target that is not a View gets Text.
        /// </summary>
        public static string For(object target)
        {
            switch (target)
            {
                case Android.Widget.CompoundButton _: return "Checked";
                case Android.Widget.Button _: return "Click";
                case Android.Widget.TextView _: return "Text";
                case Android.Widget.AdapterView _: return "ItemsSource";
                case AndroidX.RecyclerView.Widget.RecyclerView _: return "ItemsSource";
                case Android.Views.View _: return "Click";
                default: return "Text";
            }
        }
    }

    /// <summary>The binding machinery's entry points, set up by the platform setup.</summary>
    public static class MvxBindingSingletons
    {
        private static IMvxTargetBindingFactoryRegistry _registry;

        public static IMvxTargetBindingFactoryRegistry TargetBindingFactoryRegistry
        {
            get
            {
                if (_registry != null)
                    return _registry;
                var provider = Mvx.IoCProvider;
                if (provider != null && provider.TryResolve<IMvxTargetBindingFactoryRegistry>(out var registered))
                    return registered;
                return _registry = new MvxTargetBindingFactoryRegistry();
            }
            set => _registry = value;
        }

        public static IMvxValueConverterLookup ValueConverterLookup
        {
            get
            {
                var provider = Mvx.IoCProvider;
                return provider != null && provider.TryResolve<IMvxValueConverterLookup>(out var lookup) ? lookup : null;
            }
        }

        internal static MvxFullBinding Bind(IMvxBindingContextOwner owner, MvxBindingDescription description)
        {
            if (description.Converter == null && description.ConverterName != null)
            {
                description.Converter = ValueConverterLookup?.Find(description.ConverterName);
                if (description.Converter == null)
                    Trace.WriteLine("MvxBind: no value converter named " + description.ConverterName);
            }
            var binding = new MvxFullBinding(description, TargetBindingFactoryRegistry);
            var context = owner?.BindingContext;
            if (context != null)
            {
                context.RegisterBinding(description.Target, binding);
                binding.DataContext = context.DataContext;
            }
            else
            {
                binding.DataContext = null;
            }
            return binding;
        }
    }

    /// <summary>Something a binding set collects and applies.</summary>
    public abstract class MvxApplicable
    {
        private bool _applied;

        public virtual void Apply()
        {
            if (_applied)
                return;
            _applied = true;
            ApplyCore();
        }

        protected abstract void ApplyCore();
    }

    public abstract class MvxBaseFluentBindingDescription<TTarget> : MvxApplicable where TTarget : class
    {
        protected MvxBaseFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
        {
            Owner = owner;
            Description = new MvxBindingDescription { Target = target };
        }

        protected IMvxBindingContextOwner Owner { get; }

        public MvxBindingDescription Description { get; }

        public TTarget Target => (TTarget)Description.Target;

        protected void SetTargetName(string name) => Description.TargetName = name;

        /// <summary>
        /// c => c.Text names the property "Text"; c => c.BindClick() runs the extension method on the
        /// target, which returns the name to bind ("Click").
        /// </summary>
        protected void SetTargetName(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            var body = targetPropertyPath.Body;
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
                body = unary.Operand;
            if (body is MethodCallExpression call && call.Method.ReturnType == typeof(string))
                Description.TargetName = (string)targetPropertyPath.Compile().Invoke(Target);
            else
                Description.TargetName = MvxSourcePathParser.FromExpression(targetPropertyPath);
        }

        protected void SetSourcePath(string path) => Description.SourcePath = path;

        protected void SetSourcePath(LambdaExpression expression) => Description.SourcePath = MvxSourcePathParser.FromExpression(expression);

        protected void SetConverter(IMvxValueConverter converter, object parameter)
        {
            Description.Converter = converter;
            Description.ConverterParameter = parameter;
        }

        protected void SetConverter(string converterName, object parameter)
        {
            Description.Converter = null;
            Description.ConverterName = converterName;
            Description.ConverterParameter = parameter;
        }

        protected void SetCommandParameter(object parameter)
        {
            Description.HasCommandParameter = true;
            Description.CommandParameter = parameter;
        }

        protected override void ApplyCore() => MvxBindingSingletons.Bind(Owner, Description);
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : MvxBaseFluentBindingDescription<TTarget> where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
            : base(owner, target)
        {
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName) { SetTargetName(targetPropertyName); return this; }
        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath) { SetTargetName(targetPropertyPath); return this; }
        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath) { SetSourcePath(sourcePropertyPath); return this; }
        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty) { SetSourcePath(sourceProperty); return this; }
        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode) { Description.Mode = mode; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => Mode(MvxBindingMode.OneWay);
        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() => Mode(MvxBindingMode.TwoWay);
        public MvxFluentBindingDescription<TTarget, TSource> OneTime() => Mode(MvxBindingMode.OneTime);
        public MvxFluentBindingDescription<TTarget, TSource> OneWayToSource() => Mode(MvxBindingMode.OneWayToSource);
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null) { SetConverter(converter, converterParameter); return this; }
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null) { SetConverter(converterName, converterParameter); return this; }
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion<TValueConverter>(object converterParameter = null)
            where TValueConverter : IMvxValueConverter, new()
        { SetConverter(new TValueConverter(), converterParameter); return this; }
        public MvxFluentBindingDescription<TTarget, TSource> WithDictionaryConversion<TFrom, TTo>(IDictionary<TFrom, TTo> dictionary)
        { SetConverter(new MvxDictionaryValueConverter<TFrom, TTo>(dictionary), null); return this; }
        public MvxFluentBindingDescription<TTarget, TSource> WithFallback(object fallback) { Description.FallbackValue = fallback; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> CommandParameter(object parameter) { SetCommandParameter(parameter); return this; }
    }

    /// <summary>A single binding made with owner.CreateBinding(target); the source type is given to To.</summary>
    public class MvxFluentBindingDescription<TTarget> : MvxBaseFluentBindingDescription<TTarget> where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
            : base(owner, target)
        {
        }

        public MvxFluentBindingDescription<TTarget> For(string targetPropertyName) { SetTargetName(targetPropertyName); return this; }
        public MvxFluentBindingDescription<TTarget> For(Expression<Func<TTarget, object>> targetPropertyPath) { SetTargetName(targetPropertyPath); return this; }
        public MvxFluentBindingDescription<TTarget> To(string sourcePropertyPath) { SetSourcePath(sourcePropertyPath); return this; }
        public MvxFluentBindingDescription<TTarget> To<TSource>(Expression<Func<TSource, object>> sourceProperty) { SetSourcePath(sourceProperty); return this; }
        public MvxFluentBindingDescription<TTarget> Mode(MvxBindingMode mode) { Description.Mode = mode; return this; }
        public MvxFluentBindingDescription<TTarget> OneWay() => Mode(MvxBindingMode.OneWay);
        public MvxFluentBindingDescription<TTarget> TwoWay() => Mode(MvxBindingMode.TwoWay);
        public MvxFluentBindingDescription<TTarget> OneTime() => Mode(MvxBindingMode.OneTime);
        public MvxFluentBindingDescription<TTarget> WithConversion(IMvxValueConverter converter, object converterParameter = null) { SetConverter(converter, converterParameter); return this; }
        public MvxFluentBindingDescription<TTarget> WithConversion(string converterName, object converterParameter = null) { SetConverter(converterName, converterParameter); return this; }
        public MvxFluentBindingDescription<TTarget> WithConversion<TValueConverter>(object converterParameter = null)
            where TValueConverter : IMvxValueConverter, new()
        { SetConverter(new TValueConverter(), converterParameter); return this; }
        public MvxFluentBindingDescription<TTarget> CommandParameter(object parameter) { SetCommandParameter(parameter); return this; }
    }

    /// <summary>A set of bindings from one owner's data context (of type TSource) to its views, applied together.</summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> : MvxApplicable
        where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _bindingContextOwner;
        private readonly List<MvxApplicable> _applicables = new List<MvxApplicable>();

        public MvxFluentBindingDescriptionSet(TOwningTarget bindingContextOwner)
        {
            _bindingContextOwner = bindingContextOwner;
        }

        public MvxFluentBindingDescription<TOwningTarget, TSource> Bind() => Bind(_bindingContextOwner);

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget)
            where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(_bindingContextOwner, childTarget);
            _applicables.Add(description);
            return description;
        }

        /// <summary>Applies every binding not applied yet; bindings added later are applied by the next Apply.</summary>
        public override void Apply()
        {
            foreach (var applicable in _applicables.ToList())
                applicable.Apply();
        }

        protected override void ApplyCore()
        {
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target)
            where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);

        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this IMvxBindingContextOwner contextOwner, TTarget target)
            where TTarget : class
            => new MvxFluentBindingDescription<TTarget>(contextOwner, target);

        public static void DelayBind(this IMvxBindingContextOwner contextOwner, Action bindingAction)
            => contextOwner.BindingContext.DelayBind(bindingAction);

        public static void ClearAllBindings(this IMvxBindingContextOwner contextOwner)
            => contextOwner.BindingContext?.ClearAllBindings();

        public static void ClearBindings(this IMvxBindingContextOwner contextOwner, object target)
            => contextOwner.BindingContext?.ClearBindings(target);
    }
}

namespace MvvmCross.Converters
{
    /// <summary>Value converters by name, as XML or string bindings name them ("Visibility" for MvxVisibilityValueConverter).</summary>
    public interface IMvxValueConverterLookup
    {
        IMvxValueConverter Find(string converterName);
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterLookup, IMvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>(StringComparer.Ordinal);
        private readonly Dictionary<string, Type> _converterTypes = new Dictionary<string, Type>(StringComparer.Ordinal);

        /// <summary>The converter registered under the name; one found by Fill is created on first use.</summary>
        public IMvxValueConverter Find(string converterName)
        {
            if (converterName == null)
                return null;
            if (_converters.TryGetValue(converterName, out var converter))
                return converter;
            if (!_converterTypes.TryGetValue(converterName, out var type))
                return null;
            converter = (IMvxValueConverter)Activator.CreateInstance(type);
            _converters[converterName] = converter;
            return converter;
        }

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            _converterTypes.Remove(name);
            _converters[name] = converter;
        }

        /// <summary>
        /// Registers every public, non-abstract converter with a parameterless constructor found in the
        /// assemblies, under its class name less a "ValueConverter" or "Converter" suffix (and, for
        /// MvvmCross's own "Mvx..." converters, also without the prefix, unless the app has that name).
        /// Later assemblies win over earlier ones.
        /// </summary>
        public void Fill(IEnumerable<System.Reflection.Assembly> assemblies)
        {
            foreach (var assembly in assemblies.Where(a => a != null).Distinct())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (!type.IsPublic || type.IsAbstract || type.IsGenericTypeDefinition || !typeof(IMvxValueConverter).IsAssignableFrom(type)
                        || type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    var name = type.Name;
                    if (name.EndsWith("ValueConverter", StringComparison.Ordinal))
                        name = name.Substring(0, name.Length - "ValueConverter".Length);
                    else if (name.EndsWith("Converter", StringComparison.Ordinal))
                        name = name.Substring(0, name.Length - "Converter".Length);
                    Register(name, type);
                    if (name.StartsWith("Mvx", StringComparison.Ordinal) && !IsKnown(name.Substring(3)))
                        Register(name.Substring(3), type);
                }
            }
        }

        private bool IsKnown(string name) => _converters.ContainsKey(name) || _converterTypes.ContainsKey(name);

        private void Register(string name, Type type)
        {
            _converters.Remove(name);
            _converterTypes[name] = type;
        }
    }

    /// <summary>Looks the source value up in a dictionary (WithDictionaryConversion).</summary>
    public class MvxDictionaryValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        private readonly IDictionary<TFrom, TTo> _dictionary;

        public MvxDictionaryValueConverter(IDictionary<TFrom, TTo> dictionary)
        {
            _dictionary = dictionary;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TFrom key && _dictionary.TryGetValue(key, out var result))
                return result;
            return MvxBindingConstant.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (var pair in _dictionary)
                if (Equals(pair.Value, value))
                    return pair.Key;
            return MvxBindingConstant.UnsetValue;
        }
    }
}
