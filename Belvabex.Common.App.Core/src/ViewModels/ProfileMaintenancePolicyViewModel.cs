/*
 * Wraps one maintenance policy for display, exposing its image, name, a tire-size summary and
 * chassis text. The wrapped Policy is also what the detail page reads from the navigation
 * arguments. Every property is computed on read, and changing Policy raises no change
 * notification.
 */
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.ViewModels;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class ProfileMaintenancePolicyViewModel : MvxNotifyPropertyChanged
    {
        private IResourceLoader resourceLoader { get; }

        public ProfileMaintenancePolicyViewModel(FleetVehicleDefault policy, IResourceLoader resourceLoader)
        {
            this.Policy = policy;
            this.resourceLoader = resourceLoader;
        }

        public string ImagePath => this.Policy.FleetVehicleLayout.VehicleLayout.ImagePath;

        public string Name => this.Policy.Name;

        /// <summary>
        /// Asks for AxleDetailLevel.None, whereas the detail page requests Full for its size list.
        /// </summary>
        public string TireSize => this.Policy.FleetVehicleSizeGroupRef.GetTireSizesText(this.resourceLoader, AxleDetailLevel.None);

        public string Structure => this.Policy.FleetVehicleLayout.VehicleLayout.Chassis ?? string.Empty;

        public FleetVehicleDefault Policy { get; set; }
    }
}
