/*
 * Shows one fleet vehicle size group: its tire sizes as text, the policies of the referenced
 * group, and a localized upper-case yes or no telling whether any policies exist. Each value is
 * computed again on every read from the wrapped group.
 */
using System.Collections.Generic;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.ViewModels;
using System.Linq;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class FleetVehicleSizeGroupViewModel : MvxNotifyPropertyChanged
    {
        private readonly FleetVehicleSizeGroup fleetVehicleSizeGroup;
        private readonly IResourceLoader resourceLoader;

        public FleetVehicleSizeGroupViewModel(FleetVehicleSizeGroup fleetVehicleSizeGroup, IResourceLoader resourceLoader)
        {
            this.fleetVehicleSizeGroup = fleetVehicleSizeGroup;
            this.resourceLoader = resourceLoader;
        }

        /// <summary>
        /// Read through FleetVehicleSizeGroupRef, which must be non-null or this getter throws.
        /// </summary>
        public IEnumerable<FleetVehicleDefault> Policies => fleetVehicleSizeGroup.FleetVehicleSizeGroupRef.FleetVehicleDefaults;

        /// <summary>
        /// Requests the full axle detail level from the extension method.
        /// </summary>
        public string TireSizesText => fleetVehicleSizeGroup.GetTireSizesText(resourceLoader, AxleDetailLevel.Full);

        public string PolicyStatusText
        {
            get
            {
                // Null and empty both give the upper-cased "No" text; a single policy is enough
                // for "Yes".
                if (Policies == null)
                    return resourceLoader.GetString("No").ToUpper();
                if (!Policies.Any())
                    return resourceLoader.GetString("No").ToUpper();
                return resourceLoader.GetString("Yes").ToUpper();
            }
        }
    }
}
