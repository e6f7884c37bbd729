// Stand-in for MvvmCross's Android setup (MvvmCross.Platforms.Android.Core, MvvmCross.Platforms.Android):
// MvxAndroidSetup adds to the platform-neutral MvxSetup what Android needs: the application
// context, the current top activity, the view lookup built from the view assemblies, the value
// converters, the target bindings, and the view presenter (registered as IMvxViewPresenter).
// MvxAndroidApplication is the Android application that creates the setup and runs it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using MvvmCross.UI;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidGlobals
    {
        string ExecutableNamespace { get; }
        Assembly ExecutableAssembly { get; }
        Context ApplicationContext { get; }
    }

    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    /// <summary>The activity the presenter showed last (or, failing that, the device's top activity).</summary>
    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        private WeakReference<Activity> _activity;

        public Activity Activity
        {
            get
            {
                if (_activity != null && _activity.TryGetTarget(out var activity) && !activity.IsDestroyed && !activity.IsFinishing)
                    return activity;
                return ActivityThread.TopActivity;
            }
        }

        public void SetActivity(Activity activity)
            => _activity = activity == null ? null : new WeakReference<Activity>(activity);
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    using MvvmCross.Platforms.Android;

    public abstract class MvxAndroidSetup : MvxSetup, IMvxAndroidGlobals
    {
        private Context _applicationContext;
        private IMvxAndroidViewPresenter _presenter;

        /// <summary>The application's context; Android.App.Application.Context unless the application hands its own.</summary>
        public Context ApplicationContext => _applicationContext ?? global::Android.App.Application.Context;

        public void PlatformInitialize(Context applicationContext) => _applicationContext = applicationContext;

        public virtual string ExecutableNamespace => GetType().Namespace;

        public virtual Assembly ExecutableAssembly => GetType().Assembly;

        /// <summary>The presenter the setup created (null before InitializePlatformServices).</summary>
        public IMvxAndroidViewPresenter Presenter => _presenter;

        /// <summary>
        /// Order: IoC and core services; the Android globals, top activity and binding registries;
        /// InitializeFirstChance; the presenter (InitializePlatformServices); the app; the value
        /// converters, target bindings and view lookup; InitializeLastChance.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void InitializeFirstChance()
        {
            var provider = Mvx.IoCProvider;
            provider.RegisterSingleton<IMvxAndroidGlobals>(this);
            provider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            provider.RegisterSingleton<IMvxNativeVisibility>(new MvxAndroidNativeVisibility());
            var converters = new MvxValueConverterRegistry();
            provider.RegisterSingleton<IMvxValueConverterLookup>(converters);
            provider.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            var registry = new MvxTargetBindingFactoryRegistry();
            provider.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            MvxBindingSingletons.TargetBindingFactoryRegistry = registry;
            base.InitializeFirstChance();
        }

        protected override void InitializePlatformServices()
        {
            base.InitializePlatformServices();
            _presenter = CreateViewPresenter();
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidViewPresenter>(_presenter);
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(_presenter);
        }

        protected override void InitializeLastChance()
        {
            var provider = Mvx.IoCProvider;
            if (provider.TryResolve<IMvxValueConverterLookup>(out var lookup) && lookup is MvxValueConverterRegistry converters)
                FillValueConverters(converters);
            FillTargetFactories(provider.Resolve<IMvxTargetBindingFactoryRegistry>());
            InitializeViewLookup(MvxViewModelViewLookupBuilder.Build(AndroidViewAssemblies));
            base.InitializeLastChance();
        }

        protected virtual void FillValueConverters(MvxValueConverterRegistry registry)
            => registry.Fill(ValueConverterAssemblies);

        /// <summary>The assemblies whose public value converters are registered by name.</summary>
        protected virtual IEnumerable<Assembly> ValueConverterAssemblies
        {
            get
            {
                var assemblies = new List<Assembly> { typeof(MvvmCross.Plugin.Visibility.MvxVisibilityValueConverter).Assembly, ExecutableAssembly };
                var app = Mvx.IoCProvider?.TryResolve<IMvxApplication>(out var application) == true ? application : null;
                if (app != null)
                    assemblies.Add(app.GetType().Assembly);
                return assemblies.Distinct().ToList();
            }
        }

        /// <summary>The assemblies searched for view types: this platform's and the app's.</summary>
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies
            => new[] { typeof(MvxAndroidSetup).Assembly, typeof(global::Android.Views.View).Assembly, ExecutableAssembly }.Distinct().ToList();

        /// <summary>Registers the Android and Color plugin target bindings (after the app's own, which win).</summary>
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            MvxAndroidBindingBuilder.FillTargetFactories(registry);
            MvvmCross.Plugin.Color.Platforms.Android.Binding.MvxColorPropertyBindingExtensions.FillTargetFactories(registry);
        }

        /// <summary>Adds the view-model-to-view lookup found in the view assemblies to the views container.</summary>
        protected virtual IMvxViewsContainer InitializeViewLookup(IDictionary<Type, Type> viewModelViewLookup)
        {
            var container = Mvx.IoCProvider.Resolve<IMvxViewsContainer>();
            container.AddAll(viewModelViewLookup);
            return container;
        }

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter()
            => new MvxAndroidViewPresenter(AndroidViewAssemblies);
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp() => new TApplication();

        protected override IEnumerable<Assembly> ValueConverterAssemblies
            => base.ValueConverterAssemblies.Concat(new[] { typeof(TApplication).Assembly }).Distinct().ToList();
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    using MvvmCross.Platforms.Android.Core;

    /// <summary>
    /// The Android application: OnCreate creates the setup (TMvxAndroidSetup), hands it the
    /// application context and initializes it; StartAsync then starts the app's first view model.
    /// </summary>
    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : global::Android.App.Application
        where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication, new()
    {
        protected MvxAndroidApplication()
        {
        }

        public TMvxAndroidSetup Setup { get; private set; }

        public override void OnCreate()
        {
            base.OnCreate();
            Setup = new TMvxAndroidSetup();
            Setup.PlatformInitialize(this);
            Setup.Initialize();
        }

        /// <summary>Starts the app (its IMvxAppStart), which navigates to the first view model and shows its view.</summary>
        public Task StartAsync(object hint = null) => Setup.StartAsync(hint);
    }
}
