// Stand-in for MvvmCross's application and app start (MvvmCross.ViewModels): the app registers its
// services in Initialize and names the start that navigates to the first view model.
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxApplication
    {
        void Initialize();
    }

    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
        bool IsStarted { get; }
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>Starts the app on TViewModel.</summary>
        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => RegisterCustomAppStart<MvxAppStart<TViewModel>>();

        /// <summary>Registers TAppStart as the app's IMvxAppStart, built (with its constructor's services) when first resolved.</summary>
        protected void RegisterCustomAppStart<TAppStart>() where TAppStart : class, IMvxAppStart
            => Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TAppStart>();
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        private int _isStarted;

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected IMvxNavigationService NavigationService { get; }

        public virtual bool IsStarted => Volatile.Read(ref _isStarted) != 0;

        /// <summary>Navigates to the first view model, once; later calls do nothing.</summary>
        public async Task StartAsync(object hint = null)
        {
            if (Interlocked.CompareExchange(ref _isStarted, 1, 0) != 0)
                return;
            try
            {
                await NavigateToFirstViewModel(hint).ConfigureAwait(false);
            }
            catch
            {
                Interlocked.Exchange(ref _isStarted, 0);
                throw;
            }
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }

    public class MvxAppStart<TViewModel> : MvxAppStart where TViewModel : IMvxViewModel
    {
        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
            : base(application, navigationService)
        {
        }

        protected override Task NavigateToFirstViewModel(object hint = null)
            => NavigationService.Navigate<TViewModel>();
    }
}
