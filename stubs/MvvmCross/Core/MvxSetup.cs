// Stand-in for MvvmCross's MvxSetup (MvvmCross.Core): the platform-neutral start, which creates the
// IoC provider, registers the core services, builds the app and starts it. The platform setup derives
// from it and registers its presenter as IMvxViewPresenter in InitializePlatformServices.
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        /// <summary>
        /// Creates the IoC provider and the core services, then runs, in order: InitializeFirstChance,
        /// InitializePlatformServices, CreateApp (registered as IMvxApplication, then initialized) and
        /// InitializeLastChance.
        /// </summary>
        public virtual void Initialize()
        {
            var provider = MvxIoCProvider.Initialize();
            RegisterCoreServices(provider);
            InitializeFirstChance();
            InitializePlatformServices();
            var application = CreateApp();
            provider.RegisterSingleton<IMvxApplication>(application);
            application.Initialize();
            InitializeLastChance();
        }

        protected virtual void RegisterCoreServices(IMvxIoCProvider provider)
        {
            var dispatcher = new MvxMainThreadAsyncDispatcher();
            provider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(dispatcher);
            provider.RegisterSingleton<IMvxMainThreadDispatcher>(dispatcher);
            provider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            provider.RegisterSingleton<IMvxViewsContainer>(new MvxViewsContainer());
            provider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
        }

        protected virtual void InitializeFirstChance()
        {
        }

        protected virtual void InitializePlatformServices()
        {
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual void InitializeLastChance()
        {
        }

        /// <summary>Starts the IMvxAppStart the app registered.</summary>
        public Task StartAsync(object hint = null)
            => Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync(hint);
    }
}
