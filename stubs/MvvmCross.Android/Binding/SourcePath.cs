// Stand-in for MvvmCross's binding source side (MvvmCross.Binding.Parse / .Bindings.Source), part of
// what MvvmCross's Android platform brings: a dotted source path ("A.B", "Items[2]", "[Key]") read
// from a data context by reflection, followed through INotifyPropertyChanged at every step, and
// written back for two-way bindings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace MvvmCross.Binding.Bindings.Source
{
    /// <summary>One step of a source path: a property name, or an indexer key.</summary>
    public sealed class MvxSourceStep
    {
        public MvxSourceStep(string propertyName)
        {
            PropertyName = propertyName;
        }

        public MvxSourceStep(object indexKey, bool isIndexer)
        {
            IndexKey = indexKey;
            IsIndexer = isIndexer;
        }

        public string PropertyName { get; }
        public object IndexKey { get; }
        public bool IsIndexer { get; }

        public override string ToString() => IsIndexer ? "[" + IndexKey + "]" : PropertyName;
    }

    public static class MvxSourcePathParser
    {
        /// <summary>Parses "A.B[3].C" or "[Key]"; an empty or "." path is the data context itself.</summary>
        public static List<MvxSourceStep> Parse(string path)
        {
            var steps = new List<MvxSourceStep>();
            if (string.IsNullOrWhiteSpace(path) || path.Trim() == ".")
                return steps;
            var name = new StringBuilder();
            for (var i = 0; i < path.Length; i++)
            {
                var c = path[i];
                if (c == '.')
                {
                    if (name.Length > 0) steps.Add(new MvxSourceStep(name.ToString().Trim()));
                    name.Clear();
                }
                else if (c == '[')
                {
                    if (name.Length > 0) steps.Add(new MvxSourceStep(name.ToString().Trim()));
                    name.Clear();
                    var end = path.IndexOf(']', i);
                    if (end < 0) throw new FormatException("Unclosed indexer in binding path " + path);
                    var key = path.Substring(i + 1, end - i - 1).Trim().Trim('\'', '"');
                    object indexKey = int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : (object)key;
                    steps.Add(new MvxSourceStep(indexKey, true));
                    i = end;
                }
                else
                {
                    name.Append(c);
                }
            }
            if (name.Length > 0) steps.Add(new MvxSourceStep(name.ToString().Trim()));
            return steps;
        }

        /// <summary>The path of a lambda over its parameter: vm => vm.A.B, vm => vm["Key"], vm => vm.List[0].</summary>
        public static string FromExpression(LambdaExpression expression)
        {
            var parts = new List<string>();
            var current = expression.Body;
            while (true)
            {
                switch (current)
                {
                    case UnaryExpression unary when unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked || unary.NodeType == ExpressionType.TypeAs:
                        current = unary.Operand;
                        continue;
                    case MemberExpression member:
                        parts.Insert(0, member.Member.Name);
                        if (member.Expression == null)
                            throw new ArgumentException("Static members cannot be bound: " + expression);
                        current = member.Expression;
                        continue;
                    case MethodCallExpression call when call.Method.Name == "get_Item" && call.Arguments.Count == 1:
                        parts.Insert(0, "[" + Evaluate(call.Arguments[0]) + "]");
                        current = call.Object;
                        continue;
                    case BinaryExpression binary when binary.NodeType == ExpressionType.ArrayIndex:
                        parts.Insert(0, "[" + Evaluate(binary.Right) + "]");
                        current = binary.Left;
                        continue;
                    case ParameterExpression _:
                        return Join(parts);
                    default:
                        throw new ArgumentException("Unsupported binding expression: " + expression);
                }
            }
        }

        private static string Join(List<string> parts)
        {
            var builder = new StringBuilder();
            foreach (var part in parts)
            {
                if (builder.Length > 0 && !part.StartsWith("[", StringComparison.Ordinal))
                    builder.Append('.');
                builder.Append(part);
            }
            return builder.ToString();
        }

        private static object Evaluate(Expression expression)
        {
            if (expression is ConstantExpression constant)
                return constant.Value;
            // A key read from the bound object itself is not known while the path is built: it stays
            // as written, and the binding finds no value under it.
            var finder = new ParameterFinder();
            finder.Visit(expression);
            return finder.Found ? expression.ToString() : Expression.Lambda(expression).Compile().DynamicInvoke();
        }

        private sealed class ParameterFinder : ExpressionVisitor
        {
            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found = true;
                return node;
            }
        }
    }

    /// <summary>
    /// Reads a source path from a root object and raises Changed when any object along the path
    /// announces a change of the property that the path goes through.
    /// </summary>
    public sealed class MvxSourcePathObserver : IDisposable
    {
        private readonly List<MvxSourceStep> _steps;
        private readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions =
            new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        private readonly bool _observe;
        private object _root;

        public MvxSourcePathObserver(string path, bool observe)
        {
            Path = path;
            _steps = MvxSourcePathParser.Parse(path);
            _observe = observe;
        }

        public string Path { get; }

        public event EventHandler Changed;

        public object Root
        {
            get => _root;
            set
            {
                _root = value;
                Resubscribe();
            }
        }

        /// <summary>The value at the end of the path; false when the path breaks on a null or a missing member.</summary>
        public bool TryGetValue(out object value)
        {
            value = _root;
            foreach (var step in _steps)
            {
                if (value == null || !TryRead(value, step, out value))
                {
                    value = null;
                    return false;
                }
            }
            return true;
        }

        /// <summary>The type of the value at the end of the path, when it can be found.</summary>
        public Type ValueType
        {
            get
            {
                if (_steps.Count == 0) return _root?.GetType() ?? typeof(object);
                var holder = GetHolder();
                if (holder == null) return typeof(object);
                var last = _steps[_steps.Count - 1];
                if (last.IsIndexer) return typeof(object);
                return FindProperty(holder.GetType(), last.PropertyName)?.PropertyType ?? typeof(object);
            }
        }

        public void SetValue(object value)
        {
            if (_steps.Count == 0) return;
            var holder = GetHolder();
            if (holder == null) return;
            var last = _steps[_steps.Count - 1];
            if (last.IsIndexer)
            {
                var indexer = holder.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1 && p.CanWrite);
                indexer?.SetValue(holder, MvxBindingValueCast(value, indexer.PropertyType), new[] { last.IndexKey });
                return;
            }
            var property = FindProperty(holder.GetType(), last.PropertyName);
            if (property == null || !property.CanWrite || property.SetMethod == null || !property.SetMethod.IsPublic)
                return;
            property.SetValue(holder, MvxBindingValueCast(value, property.PropertyType));
        }

        private static object MvxBindingValueCast(object value, Type type)
            => MvvmCross.Binding.Bindings.Target.MvxBindingValue.ConvertTo(value, type);

        private object GetHolder()
        {
            object holder = _root;
            for (var i = 0; i < _steps.Count - 1; i++)
                if (holder == null || !TryRead(holder, _steps[i], out holder))
                    return null;
            return holder;
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            // The most derived declaration wins over one it hides ("new" properties).
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            foreach (var face in type.GetInterfaces())
            {
                var property = face.GetProperty(name);
                if (property != null)
                    return property;
            }
            return null;
        }

        private static bool TryRead(object source, MvxSourceStep step, out object value)
        {
            value = null;
            if (step.IsIndexer)
            {
                if (source is System.Collections.IList list && step.IndexKey is int index)
                {
                    if (index < 0 || index >= list.Count) return false;
                    value = list[index];
                    return true;
                }
                var indexer = source.GetType().GetProperties()
                    .FirstOrDefault(p => p.GetIndexParameters().Length == 1
                                         && p.GetIndexParameters()[0].ParameterType.IsInstanceOfType(step.IndexKey));
                if (indexer == null) return false;
                try
                {
                    value = indexer.GetValue(source, new[] { step.IndexKey });
                }
                catch (TargetInvocationException)
                {
                    return false;
                }
                return true;
            }
            var property = FindProperty(source.GetType(), step.PropertyName);
            if (property != null)
            {
                // As MvvmCross does, a getter that throws (a view model not yet loaded) reads as unset.
                try
                {
                    value = property.GetValue(source);
                }
                catch (TargetInvocationException)
                {
                    return false;
                }
                return true;
            }
            var field = source.GetType().GetField(step.PropertyName, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                value = field.GetValue(source);
                return true;
            }
            return false;
        }

        private void Resubscribe()
        {
            Unsubscribe();
            if (!_observe) return;
            object current = _root;
            for (var i = 0; i < _steps.Count && current != null; i++)
            {
                var step = _steps[i];
                if (current is INotifyPropertyChanged notifier)
                {
                    var watched = step.IsIndexer ? "Item[]" : step.PropertyName;
                    PropertyChangedEventHandler handler = (sender, args) =>
                    {
                        if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == watched
                            || (step.IsIndexer && args.PropertyName == "Item"))
                        {
                            Resubscribe();
                            Changed?.Invoke(this, EventArgs.Empty);
                        }
                    };
                    notifier.PropertyChanged += handler;
                    _subscriptions.Add((notifier, handler));
                }
                if (!TryRead(current, step, out current))
                    break;
            }
        }

        private void Unsubscribe()
        {
            foreach (var (source, handler) in _subscriptions)
                source.PropertyChanged -= handler;
            _subscriptions.Clear();
        }

        public void Dispose()
        {
            Unsubscribe();
            _root = null;
        }
    }
}
