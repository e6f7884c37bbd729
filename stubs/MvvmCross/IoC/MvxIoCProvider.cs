// Stand-in for MvvmCross's IoC container (MvvmCross.IoC): registrations of types, singletons, lazy
// singletons and instances, and construction with constructor injection of registered types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterType(Type tFrom, Type tTo);
        void RegisterType(Type t, Func<object> constructor);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type tInterface, object theObject);
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void LazyConstructAndRegisterSingleton(Type type, Func<object> constructor);
        void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
    }

    public class MvxIoCProvider : IMvxIoCProvider
    {
        private static readonly object InstanceLock = new object();
        private static MvxIoCProvider _instance;

        /// <summary>The app-wide provider; null until Initialize is called.</summary>
        public static IMvxIoCProvider Instance => _instance;

        /// <summary>Creates the app-wide provider, or returns the one already created.</summary>
        public static IMvxIoCProvider Initialize()
        {
            lock (InstanceLock)
            {
                if (_instance == null)
                    _instance = new MvxIoCProvider();
                return _instance;
            }
        }

        /// <summary>Drops the app-wide provider and all its registrations.</summary>
        public static void ClearAllSingletons()
        {
            lock (InstanceLock)
                _instance = null;
        }

        private abstract class Resolver
        {
            public abstract object Resolve(MvxIoCProvider provider);
        }

        private sealed class ConstructingResolver : Resolver
        {
            private readonly Type _type;
            public ConstructingResolver(Type type) { _type = type; }
            public override object Resolve(MvxIoCProvider provider) => provider.IoCConstruct(_type);
        }

        private sealed class FuncResolver : Resolver
        {
            private readonly Func<object> _func;
            public FuncResolver(Func<object> func) { _func = func; }
            public override object Resolve(MvxIoCProvider provider) => _func();
        }

        private sealed class SingletonResolver : Resolver
        {
            private readonly object _theObject;
            public SingletonResolver(object theObject) { _theObject = theObject; }
            public override object Resolve(MvxIoCProvider provider) => _theObject;
        }

        private sealed class LazySingletonResolver : Resolver
        {
            private readonly object _lock = new object();
            private readonly Func<object> _constructor;
            private object _theObject;
            private bool _built;
            public LazySingletonResolver(Func<object> constructor) { _constructor = constructor; }
            public override object Resolve(MvxIoCProvider provider)
            {
                lock (_lock)
                {
                    if (!_built)
                    {
                        // A constructor that resolves its own type recurses here without end,
                        // since the lock is re-entrant; by default, MvvmCross's container detects
                        // such singleton cycles and throws.
                        _theObject = _constructor();
                        _built = true;
                    }
                    return _theObject;
                }
            }
        }

        private readonly object _lock = new object();
        private readonly Dictionary<Type, Resolver> _resolvers = new Dictionary<Type, Resolver>();

        private void Register(Type type, Resolver resolver)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            lock (_lock)
                _resolvers[type] = resolver;
        }

        private bool TryGetResolver(Type type, out Resolver resolver)
        {
            lock (_lock)
                return _resolvers.TryGetValue(type, out resolver);
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lock)
                return _resolvers.ContainsKey(type);
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!TryResolve(type, out var resolved))
                throw new MvxIoCResolveException("Failed to resolve type " + type.FullName);
            return resolved;
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var ok = TryResolve(typeof(T), out var obj);
            resolved = ok ? (T)obj : null;
            return ok;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            // Types are looked up by exact key, so a registration for an open generic such as
            // IFoo<> never serves IFoo<int> here; MvvmCross's container does resolve those.
            if (TryGetResolver(type, out var resolver))
            {
                resolved = resolver.Resolve(this);
                return true;
            }
            resolved = null;
            return false;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>
        /// Builds the type with its public constructor that has the most parameters which can all be
        /// resolved (optional parameters that can't be resolved take their default value).
        /// </summary>
        public object IoCConstruct(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || type.IsInterface)
                throw new MvxIoCResolveException("Cannot construct abstract type " + type.FullName);

            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length);
            foreach (var constructor in constructors)
            {
                if (TryBuildArguments(constructor, out var arguments))
                {
                    try
                    {
                        return constructor.Invoke(arguments);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        throw;
                    }
                }
            }
            throw new MvxIoCResolveException("Failed to construct " + type.FullName +
                                             ": no public constructor whose parameters can all be resolved");
        }

        private bool TryBuildArguments(ConstructorInfo constructor, out object[] arguments)
        {
            var parameters = constructor.GetParameters();
            arguments = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                if (TryResolve(parameters[i].ParameterType, out var value))
                    arguments[i] = value;
                else if (parameters[i].IsOptional)
                    arguments[i] = parameters[i].DefaultValue is DBNull ? null : parameters[i].DefaultValue;
                else
                    return false;
            }
            return true;
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Register(typeof(TInterface), new FuncResolver(() => constructor()));

        public void RegisterType(Type tFrom, Type tTo) => Register(tFrom, new ConstructingResolver(tTo));

        public void RegisterType(Type t, Func<object> constructor) => Register(t, new FuncResolver(constructor));

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => Register(typeof(TInterface), new SingletonResolver(theObject));

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => Register(typeof(TInterface), new LazySingletonResolver(() => theConstructor()));

        public void RegisterSingleton(Type tInterface, object theObject)
            => Register(tInterface, new SingletonResolver(theObject));

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
            => Register(tInterface, new LazySingletonResolver(theConstructor));

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => Register(typeof(TInterface), new LazySingletonResolver(() => IoCConstruct(typeof(TType))));

        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Register(typeof(TInterface), new LazySingletonResolver(() => constructor()));

        public void LazyConstructAndRegisterSingleton(Type type, Func<object> constructor)
            => Register(type, new LazySingletonResolver(constructor));

        public void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton<TInterface>(IoCConstruct<TType>());
    }

    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message) : base(message) { }
    }
}
