// Stand-in for MvvmCross's static Mvx entry point (MvvmCross 7.x): the app-wide IoC provider.
using System;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        /// <summary>The provider created by MvxIoCProvider.Initialize (MvxSetup does this); null before that.</summary>
        public static IMvxIoCProvider IoCProvider => MvxIoCProvider.Instance;

        [Obsolete("Use Mvx.IoCProvider.IoCConstruct<T>() instead")]
        public static T IoCConstruct<T>() where T : class => IoCProvider.IoCConstruct<T>();

        [Obsolete("Use Mvx.IoCProvider.Resolve<T>() instead")]
        public static T Resolve<T>() where T : class => IoCProvider.Resolve<T>();
    }
}
