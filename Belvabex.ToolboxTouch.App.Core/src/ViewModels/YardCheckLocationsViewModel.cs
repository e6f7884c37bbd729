/*
 * Reuses the shared depot list and, when a depot is chosen, opens that depot's unsent yard checks.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
	public class YardCheckLocationsViewModel : LocationsViewModel
	{
		public YardCheckLocationsViewModel(IFleetService fleetService, IMvxNavigationService navigationService, IResourceLoader resourceLoader, IAccountService accountService, IMvxMessenger messenger) 
			: base(fleetService, navigationService, resourceLoader, accountService, messenger)
		{
		}

		protected override async Task Navigate(int depotId)
		{
			// Arguments are built for the yard check flow, which UnsentYardCheckViewModel reads in
			// Prepare through DepotId.Value.
			var navigationArgs = DepotNavigationArgs.ForYardCheck(depotId);
			await NavigationService.Navigate<UnsentYardCheckViewModel, DepotNavigationArgs>(navigationArgs);
		}
	}
}
