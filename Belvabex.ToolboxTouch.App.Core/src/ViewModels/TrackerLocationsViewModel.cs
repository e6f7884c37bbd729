/*
 * Adapts the depot list to the tracker. Choosing a depot, or the default-depot redirect, opens
 * TrackerVehiclesViewModel for that depot. A sync command reruns the fleet sync for the current
 * fleet. Loading, filtering and default-depot handling all come from LocationsViewModel.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.Services;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class TrackerLocationsViewModel : LocationsViewModel
    {
        private readonly ITrackerService trackerService;

        public IMvxAsyncCommand SyncCommand { get; set; }

        public string SyncIcon { get => "\uF021"; }

        public TrackerLocationsViewModel(
            IFleetService fleetService,
            IMvxNavigationService navigationService,
            IResourceLoader resourceLoader,
            IMvxMessenger messenger,
            IAccountService accountService,
            ITrackerService trackerService) : base(fleetService, navigationService, resourceLoader, accountService, messenger)
        {
            this.trackerService = trackerService;
            SyncCommand = new TrackerTrackedMvxAsyncCommand(SyncAndDownloadFleet);
        }

        /// <summary>
        /// Overrides the empty base Navigate, so both item selection and the default-depot redirect
        /// end up here. DepotNavigationArgs.ForTracker builds the arguments from the depot id.
        /// </summary>
        protected override async Task Navigate(int depotId)
        {
            var navArgs = DepotNavigationArgs.ForTracker(depotId);
            await NavigationService.Navigate<TrackerVehiclesViewModel, DepotNavigationArgs>(navArgs);
        }

        private async Task SyncAndDownloadFleet()
        {
            // Uses the base fleetId that Prepare set, and passes this view model to the tracker
            // service along with it.
            await trackerService.SyncAndDownloadFleet(this, fleetId);
        }
    }
}
