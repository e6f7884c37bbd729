using MvvmCross;

namespace Belvabex.Common.App.Core.Utilities
{
    /// <summary>
    /// Static access to the app's one container, the MvvmCross IoC provider, for code that is not
    /// built through it (platform setup, value converters). What is registered here is injected
    /// by MvvmCross and the other way round.
    /// </summary>
    public static class DependencyManager
    {
        /// <summary>
        /// Registers a lazily built singleton. The implementation is built through the container
        /// on first use, so its constructor arguments are resolved then.
        /// </summary>
        public static void Register<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : class, TInterface
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<TInterface, TImplementation>();
        }

        /// <summary>
        /// Registers an existing object as the singleton for TInterface, replacing any earlier
        /// registration.
        /// </summary>
        public static void RegisterInstance<TInterface>(TInterface instance)
            where TInterface : class
        {
            Mvx.IoCProvider.RegisterSingleton<TInterface>(instance);
        }

        /// <summary>
        /// Returns null when nothing is registered for T (or the container does not exist yet),
        /// so callers can test before registering.
        /// </summary>
        public static T Resolve<T>()
            where T : class
        {
            var provider = Mvx.IoCProvider;
            if (provider != null && provider.TryResolve(out T resolved))
            {
                return resolved;
            }

            return null;
        }
    }
}
