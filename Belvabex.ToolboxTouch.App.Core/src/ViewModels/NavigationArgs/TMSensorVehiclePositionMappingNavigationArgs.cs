/*
 * Options for the sensor-to-vehicle-position mapping page, built only through one factory per
 * originating module. Both factories allow landscape mode, and all values are read-only after
 * construction.
 */
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class TMSensorVehiclePositionMappingNavigationArgs
    {
        /// <summary>
        /// Private, so NavigateFrom can only be UntrackedInspection or Tracker.
        /// </summary>
        private TMSensorVehiclePositionMappingNavigationArgs(int individualVehicleId, Module navigateFrom, bool isAllowLandscapeMode)
        {
            IndividualVehicleId = individualVehicleId;
            NavigateFrom = navigateFrom;
            IsAllowLandscapeMode = isAllowLandscapeMode;
        }

        /// <summary>
        /// Both factories take the same vehicle id and differ only in the module they record.
        /// </summary>
        public static TMSensorVehiclePositionMappingNavigationArgs ForUntrackedInspection(int individualVehicleId)
        {
            return new TMSensorVehiclePositionMappingNavigationArgs(individualVehicleId, Module.UntrackedInspection, true);
        }

        public static TMSensorVehiclePositionMappingNavigationArgs ForTracker(int individualVehicleId)
        {
            return new TMSensorVehiclePositionMappingNavigationArgs(individualVehicleId, Module.Tracker, true);
        }

        public int IndividualVehicleId { get; }
        public Module NavigateFrom { get; }
        public bool IsAllowLandscapeMode { get; }
    }
}
