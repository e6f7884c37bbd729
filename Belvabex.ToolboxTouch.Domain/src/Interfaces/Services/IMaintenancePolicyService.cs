/*
 * Declares asynchronous lookups of maintenance standards, vehicle defaults and permitted size
 * groups, keyed by ids, by a Vehicle or by an UntrackedInspectionVehicleListItem.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IMaintenancePolicyService
    {
        /// <summary>
        /// fleetVehicleDefaultId is nullable, so callers may pass null when they have no fleet
        /// default id.
        /// </summary>
        Task<IEnumerable<IVehicleStandard>> GetStandards(int vehicleId, int? fleetVehicleDefaultId);

        Task<IEnumerable<IVehicleStandard>> GetStandardsByVehicle(Vehicle vehicle);

        Task<IVehicleDefaults> GetDefaultsByVehicle(Vehicle vehicle);

        Task<IVehicleDefaults> GetDefaultsByUntrackedInspectionVehicleListItem(UntrackedInspectionVehicleListItem vehicleListItem);

        Task<FleetVehicleSizeGroup> GetPermittedSizeGroupByVehicle(Vehicle vehicle);
    }
}
