/*
 * Declares asynchronous bool permission checks: by feature key, by feature key and fleet id, and
 * per Fleet for editing profile, location, configuration, vehicles and maintenance policy.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IRoleFeaturePermissionService
    {
        Task<bool> HasPermission(string featureKey);
        Task<bool> HasPermission(string featureKey, int fleetId);
        Task<bool> CanEditFleetProfileGeneral(Fleet fleet);

        Task<bool> CanEditFleetLocation(Fleet fleet);

        Task<bool> CanAddEditVehicleConfiguration(Fleet fleet);

        Task<bool> CanAddVehicle(Fleet fleet);

        Task<bool> CanEditVehicle(Fleet fleet);

        Task<bool> CanAddEditMaintenancePolicy(Fleet fleet);
    }
}
