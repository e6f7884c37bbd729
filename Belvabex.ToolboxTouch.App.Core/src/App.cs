using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Akavache;

using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Vehicles;
using Belvabex.ToolboxTouch.Infrastructure.Http.Repositories;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite;
using Belvabex.ToolboxTouch.Services;
using Belvabex.ToolboxTouch.Services.Vehicles;

using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core
{
	/// <summary>
	/// The MvvmCross application that the platform setup starts. Initialize opens the session cache,
	/// registers the services, repositories, factories and helpers of the parts by the interfaces they
	/// implement, and names the start: Home for a stored user, else Login. The platform services are
	/// registered by the setup before Initialize runs, and stay as they are.
	/// </summary>
	public class App : MvxApplication
	{
		static readonly string[] RegisteredSuffixes = { "Service", "Repository", "Loader", "Factory", "Helper", "Provider", "Populator", "Generator" };

		public override void Initialize()
		{
			BlobCache.ApplicationName = "Belvabex.ToolboxTouch.App";
			BlobCache.EnsureInitialized();

			var assemblies = new[]
			{
				typeof(AccountService).Assembly,          // services
				typeof(AccountHttpRepository).Assembly,   // HTTP repositories
				typeof(BaseSqlLiteRepository).Assembly,   // SQLite repositories
				typeof(App).Assembly,                     // this core
				typeof(BaseViewModel).Assembly            // shared view models
			};
			foreach (var type in assemblies.SelectMany(a => a.GetTypes()))
			{
				if (type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition && type.IsPublic
					&& RegisteredSuffixes.Any(type.Name.EndsWith))
					RegisterAsLazySingleton(type);
			}

			// VehiclePopulatorService declares IVehiclePopulator too and needs one itself.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IVehiclePopulator, VehiclePopulator>();
			// UntrackedInspectionDetailsViewModel takes two separate layout controls.
			Mvx.IoCProvider.RegisterType<IVehicleLayoutUserControlViewModel, VehicleLayoutUserControlViewModel>();

			RegisterCustomAppStart<AppStart>();
		}

		/// <summary>
		/// Registers one lazily built instance of type for each of the project's interfaces that it
		/// implements, unless the interface is already registered (the platform services).
		/// </summary>
		static void RegisterAsLazySingleton(Type type)
		{
			var instance = new Lazy<object>(() => Mvx.IoCProvider.IoCConstruct(type));
			foreach (var contract in type.GetInterfaces().Where(i => i.Namespace != null && i.Namespace.StartsWith("Belvabex.")))
			{
				if (!Mvx.IoCProvider.CanResolve(contract))
					Mvx.IoCProvider.LazyConstructAndRegisterSingleton(contract, () => instance.Value);
			}
		}
	}

	/// <summary>
	/// Opens Home when the local database holds a signed-in user, copied into the session first;
	/// else Login.
	/// </summary>
	public class AppStart : MvxAppStart
	{
		readonly IAccountService accountService;

		public AppStart(IMvxApplication application, IMvxNavigationService navigationService, IAccountService accountService)
			: base(application, navigationService)
		{
			this.accountService = accountService;
		}

		protected override async Task NavigateToFirstViewModel(object hint = null)
		{
			await accountService.ContainsUserCheckAsync();
			if (await accountService.GetUserAsync() != null)
				await NavigationService.Navigate<HomePageViewModel>();
			else
				await NavigationService.Navigate<LoginPageViewModel>();
		}
	}
}
