/*
 * Per-fleet tracker actions run for a view model: syncing and downloading a fleet, and showing or
 * hiding a sensor sync snackbar message.
 */
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.Services
{
    public interface ITrackerService
    {
        Task SyncAndDownloadFleet<T>(T viewModel, int fleetId) where T : BaseViewModel;

        Task DisplaySensorSyncMessageIfNeeded<T>(T viewModel, int fleetId) where T : BaseViewModel;

        void HideSensorSyncMessageSnackbar();
    }
}
