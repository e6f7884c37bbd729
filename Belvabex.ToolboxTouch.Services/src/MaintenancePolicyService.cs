using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Services
{
    public class MaintenancePolicyService : IMaintenancePolicyService
    {
        private readonly IFleetSqlLiteRepository fleetSqlLiteRepo;
        private readonly IVehicleSqlLiteRepository vehicleSqlLiteRepo;

        public MaintenancePolicyService(IFleetSqlLiteRepository fleetSqlLiteRepo, IVehicleSqlLiteRepository vehicleSqlLiteRepo)
        {
            this.fleetSqlLiteRepo = fleetSqlLiteRepo;
            this.vehicleSqlLiteRepo = vehicleSqlLiteRepo;
        }

        public async Task<IVehicleDefaults> GetDefaultsByVehicle(Vehicle vehicle)
        {
            // If the vehicle has an assigned fleet vehicle, first check to see if the assigned location has any overrides.
            if (vehicle.FleetVehicleDefaultId.HasValue)
            {
                var locationDefaults = await fleetSqlLiteRepo.GetFleetVehicleDefaultAsync(vehicle.FleetVehicleDefaultId.Value);
                if (locationDefaults != null)
                {
                    return locationDefaults;
                }
                else
                {
                    return vehicle;
                }
            }

            return vehicle;
        }

        public async Task<IVehicleDefaults> GetDefaultsByUntrackedInspectionVehicleListItem(UntrackedInspectionVehicleListItem vehicleListItem)
        {
            // If the vehicle has an assigned fleet vehicle, first check to see if the assigned location has any overrides.
            if (vehicleListItem.FleetVehicleDefaultId.HasValue)
            {
                var locationDefaults = await fleetSqlLiteRepo.GetFleetVehicleDefaultAsync(vehicleListItem.FleetVehicleDefaultId.Value);
                if (locationDefaults != null)
                {
                    return locationDefaults;
                }
                else
                {
                    // The cast yields the list item's own values when its location record is
                    // missing, matching the fallback GetDefaultsByVehicle takes with the vehicle
                    // itself.
                    return (FleetVehicleDefault)vehicleListItem;
                }
            }

            return (FleetVehicleDefault)vehicleListItem;
        }

        /// <summary>
        /// Returns the size group the vehicle's assigned location permits for its vehicle type, or
        /// null.
        /// </summary>
        public async Task<FleetVehicleSizeGroup> GetPermittedSizeGroupByVehicle(Vehicle vehicle)
        {
            // If the vehicle has an assigned location check to see if the assigned location has any overrides.
            if (vehicle.FleetVehicleDefaultId.HasValue)
            {
                var locationDefaults = await fleetSqlLiteRepo.GetFleetVehicleDefaultAsync(vehicle.FleetVehicleDefaultId.Value);
                if (locationDefaults != null)
                {
                    // A location record alone is not enough; without a vehicle type there are no
                    // size groups to match, so the result is null.
                    if (vehicle.FleetVehicleTypeId.HasValue)
                    {
                        var sizeGroups = await vehicleSqlLiteRepo.GetFleetVehicleSizeGroupsByFleetVehicleIdAsync(vehicle.FleetVehicleTypeId.Value);

                        // The size group is matched on the location's FleetVehicleSizeGroupRefId;
                        // when no group of this type has that ref id, the result is null.
                        return sizeGroups.FirstOrDefault(g => g.FleetVehicleSizeGroupRefId == locationDefaults.FleetVehicleSizeGroupRefId);
                    }
                }
            }

            // Null means no permitted size group applies, whether the vehicle has no location, the
            // location record is missing, or the type is unset. The vehicle's own values are never
            // consulted here.
            return null;
        }

        public async Task<IEnumerable<IVehicleStandard>> GetStandardsByVehicle(Vehicle vehicle)
        {
            return await GetStandards(vehicle.Id, vehicle.FleetVehicleDefaultId);
        }

        /// <summary>
        /// Returns the location's tyre standards when a location id is given, otherwise the
        /// vehicle's own.
        /// </summary>
        public async Task<IEnumerable<IVehicleStandard>> GetStandards(int vehicleId, int? fleetVehicleDefaultId)
        {
            // If the vehicle has an assigned location, get the tire standards for that location
            if (fleetVehicleDefaultId.HasValue)
            {
                // Unlike the defaults lookups, an assigned location id always selects the
                // location's standards, even if no matching location record exists; the vehicle's
                // own standards are then not read.
                return await fleetSqlLiteRepo.GetFleetVehicleDefaultStandardsAsync(fleetVehicleDefaultId.Value);
            }
            else
            {
                // If the vehicle has no assigned location, get the vehicle standards.
                return await vehicleSqlLiteRepo.GetVehicleStandardsByVehicleIdAsync(vehicleId);
            }
        }
    }
}
