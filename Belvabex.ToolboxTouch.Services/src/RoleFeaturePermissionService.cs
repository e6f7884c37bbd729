/*
 * Decides whether the current user may use a feature. It first asks the account service for a
 * role-based grant. For a fixed set of fleet-profile feature keys, it then falls back to the
 * fleet's stored permission setting. The private HasPermission(featureKey, Fleet) combines the two
 * checks, so a role grant always wins and the fleet setting can only add access. The fleet profile
 * methods add a contracted-fleet rule on top. General and location edits are open for fleets that
 * are not contracted. Vehicle configuration and maintenance policy need a base key, plus a second
 * contracted-fleet key when the fleet is contracted.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Services
{
    public class RoleFeaturePermissionService : IRoleFeaturePermissionService
    {
        private readonly IAccountService accountService;
        private readonly IFleetService fleetService;

        public RoleFeaturePermissionService(IAccountService accountService, IFleetService fleetService)
        {
            this.accountService = accountService;
            this.fleetService = fleetService;
        }

        public async Task<bool> HasPermission(string featureKey)
        {
            // A null, empty or whitespace-only key throws ArgumentNullException, not
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(featureKey))
            {
                throw new ArgumentNullException(nameof(featureKey));
            }
            return await accountService.CanAccessRoleFeature(featureKey);
        }

        public async Task<bool> HasPermission(string featureKey, int fleetId)
        {
            // The fetched fleet is passed on unchecked. A null fleet only matters when the role
            // check fails for a fleet-level key, in which case HasFleetLevelPermission throws.
            var fleet = await fleetService.GetFleetByIdAsync(fleetId);
            return await HasPermission(featureKey, fleet);
        }

        #region Fleet Profile Permissions
        public async Task<bool> CanEditFleetProfileGeneral(Fleet fleet)
        {
            // A fleet that is not contracted is editable with no permission lookup. Only
            // contracted fleets consult the contracted-fleet edit key.
            var permissionAvailable = !fleet.IsContractedFleet;
            if (!permissionAvailable)
            {
                permissionAvailable = await HasPermission("FleetProfile.General.ContractedFleet.Edit", fleet);
            }
            return permissionAvailable;
        }

        public async Task<bool> CanEditFleetLocation(Fleet fleet)
        {
            var permissionAvailable = !fleet.IsContractedFleet;
            if (!permissionAvailable)
            {
                permissionAvailable = await HasPermission("FleetProfile.Location.ContractedFleet.Edit", fleet);
            }
            return permissionAvailable;
        }

        public async Task<bool> CanAddEditVehicleConfiguration(Fleet fleet)
        {
            var permissionAvailable = await HasPermission("FleetProfile.Vehicle.VehicleConfiguration.AddEdit", fleet);
            // For contracted fleets both keys must pass: a base grant with a denied contracted key
            // gives false. The second lookup is skipped when the base check already failed.
            if (permissionAvailable && fleet.IsContractedFleet)
            {
                permissionAvailable = await HasPermission("FleetProfile.Vehicle.VehicleConfiguration.ContractedFleet.AddEdit", fleet);
            }
            return permissionAvailable;
        }

        public async Task<bool> CanAddVehicle(Fleet fleet)
        {
            return await HasPermission("FleetProfile.Vehicle.VehicleDatabase.Add", fleet);
        }

        public async Task<bool> CanEditVehicle(Fleet fleet)
        {
            return await HasPermission("FleetProfile.Vehicle.VehicleDatabase.Edit", fleet);
        }

        public async Task<bool> CanAddEditMaintenancePolicy(Fleet fleet)
        {
            var permissionAvailable = await HasPermission("FleetProfile.Vehicle.MaintenancePolicy.AddEdit", fleet);
            if (permissionAvailable && fleet.IsContractedFleet)
            {
                permissionAvailable = await HasPermission("FleetProfile.Vehicle.MaintenancePolicy.ContractedFleet.AddEdit", fleet);
            }
            return permissionAvailable;
        }
        #endregion

        async Task<bool> HasPermission(string featureKey, Fleet fleet)
        {
            var hasPermission = await HasPermission(featureKey);
            // The fleet setting is consulted only after a role denial and only for listed keys, so
            // it can grant access but never revoke a role grant.
            if (!hasPermission && IsFleetLevelPermission(featureKey))
            {
                hasPermission = await HasFleetLevelPermission(featureKey, fleet);
            }
            return hasPermission;
        }

        async Task<bool> HasFleetLevelPermission(string featureKey, Fleet fleet)
        {
            if (string.IsNullOrWhiteSpace(featureKey))
            {
                throw new ArgumentNullException(nameof(featureKey));
            }

            if (fleet == null)
            {
                throw new ArgumentNullException(nameof(fleet));
            }

            // Only reached through HasPermission(featureKey, fleet) after the same test, so this
            // guard repeats a condition that already holds.
            if (!IsFleetLevelPermission(featureKey))
            {
                throw new ArgumentException("FeatureKey does not belongs to fleet permission settings", nameof(featureKey));
            }

            var hasPermission = false;
            var fleetPermissionSetting = await fleetService.GetFleetPermissionSettingAsync(fleet.Id, featureKey);

            // No setting, or a null IsAllow, leaves false, and IsAllow true grants access. IsAllow
            // false still grants access when the current user is the fleet's account manager and
            // ExceptAccountManager is true; a null ExceptAccountManager counts as false.
            if (fleetPermissionSetting?.IsAllow == false)
            {
                // CurrentUser must be set on this path, since its UserId is read directly.
                if (fleet.IsAccountManager(accountService.CurrentUser.UserId))
                {
                    hasPermission = fleetPermissionSetting.ExceptAccountManager.GetValueOrDefault();
                }
            }
            else if (fleetPermissionSetting?.IsAllow == true)
            {
                hasPermission = true;
            }

            return hasPermission;
        }

        bool IsFleetLevelPermission(string featureKey)
        {
            var isFleetPermission = false;
            // Keys not listed here are decided by the role check alone. Every key passed to the
            // fleet-aware checks above appears in this list.
            switch (featureKey)
            {
                //Fleet Profile
                case "FleetProfile.General.ContractedFleet.Edit":
                case "FleetProfile.Location.ContractedFleet.Edit":
                case "FleetProfile.Vehicle.VehicleConfiguration.AddEdit":
                case "FleetProfile.Vehicle.VehicleConfiguration.ContractedFleet.AddEdit":
                case "FleetProfile.Vehicle.VehicleDatabase.Add":
                case "FleetProfile.Vehicle.VehicleDatabase.Edit":
                case "FleetProfile.Vehicle.MaintenancePolicy.AddEdit":
                case "FleetProfile.Vehicle.MaintenancePolicy.ContractedFleet.AddEdit":
                    isFleetPermission = true;
                    break;
            }

            return isFleetPermission;
        }
    }
}
