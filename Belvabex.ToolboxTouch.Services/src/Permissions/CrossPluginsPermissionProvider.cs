/*
 * Translates the app's own permission and status enums to and from the Plugin.Permissions types,
 * and forwards checks and requests through CrossPermissions.Current. Both public entry points
 * first map the ToolboxPermission to a plugin Permission, dispatch on it, and then map the
 * plugin's PermissionStatus back. Only location is handled, and any unmapped value throws
 * NotImplementedException. On iOS, a location request is followed by polling the status instead of
 * using the request's own result.
 */
using System;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums.Permissions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Permissions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Belvabex.ToolboxTouch.Services.Permissions
{
    public class CrossPluginsPermissionProvider : IPermissionProvider
    {
        /// <summary>
        /// Reads the current status without prompting; LocationWhenInUse maps to Location and comes
        /// back as Denied, Granted or Unknown.
        /// </summary>
        public async Task<ToolboxPermissionStatus> CheckPermissionStatus(ToolboxPermission permission)
        {
            Permission pluginPermission = ToPluginPermission(permission);

            switch (pluginPermission)
            {
                case Permission.Location:
                    PermissionStatus permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>();

                    return ToToolboxPermissionStatus(permissionStatus);

                default:
                    throw new NotImplementedException($"Check Permission for type {pluginPermission} not implemented");
            }
        }

        /// <summary>
        /// Follows the same mapping path as CheckPermissionStatus but may prompt the user; the
        /// platform split lives in RequestLocationPermission.
        /// </summary>
        public async Task<ToolboxPermissionStatus> RequestPermission(ToolboxPermission permission)
        {
            Permission pluginPermission = ToPluginPermission(permission);

            switch (pluginPermission)
            {
                case Permission.Location:
                    PermissionStatus permissionStatus = await RequestLocationPermission();

                    return ToToolboxPermissionStatus(permissionStatus);

                default:
                    throw new NotImplementedException($"Request Permission for type {pluginPermission} not implemented");
            }
        }

        private async Task<PermissionStatus> RequestLocationPermission()
        {
            PermissionStatus status;

            // ApplicationHelper.SelectedPlatform decides the path; every non-iOS platform takes
            // the plugin's request result directly.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
            {
                status = await RequestLocationPermissionForIOS();
            }
            else
            {
                status = await CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();
            }

            return status;
        }

        /// <summary>
        /// Always asks about Location, whatever ToolboxPermission the caller works with elsewhere.
        /// </summary>
        public async Task<bool> ShouldShowRequestPermissionRationaleAsync()
        {
            bool shouldAskForPermission = await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location);
            return shouldAskForPermission;
        }

        private Permission ToPluginPermission(ToolboxPermission permission)
        {
            switch (permission)
            {
                case ToolboxPermission.LocationWhenInUse:
                    return Permission.Location;

                default:
                    // LocationWhenInUse is the only app permission with a plugin mapping; any other
                    // value throws here, before any plugin call.
                    throw new NotImplementedException($"Missing ToolboxPermission for {permission}");
            }
        }

        private ToolboxPermissionStatus ToToolboxPermissionStatus(PermissionStatus permissionStatus)
        {
            switch (permissionStatus)
            {
                // Three plugin states collapse to Denied, so callers cannot tell a disabled
                // service or a restriction from a user refusal.
                case PermissionStatus.Denied:
                case PermissionStatus.Disabled:
                case PermissionStatus.Restricted:
                    return ToolboxPermissionStatus.Denied;

                case PermissionStatus.Granted:
                    return ToolboxPermissionStatus.Granted;

                case PermissionStatus.Unknown:
                    return ToolboxPermissionStatus.Unknown;

                // Any plugin status not listed above throws rather than falling back to Unknown.
                default:
                    throw new NotImplementedException($"Missing ToolboxPermissionStatus for {permissionStatus}");
            }
        }

        private async Task<PermissionStatus> RequestLocationPermissionForIOS()
        {
            // Starts the request; the status this method returns comes from the polling below, not
            // from this call.
            CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();

            // Polls every 50 ms; the loop ends only once the check reports a status other than
            // Unknown, such as after the user answers the prompt.
            while(await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>() == PermissionStatus.Unknown)
            {
                await Task.Delay(50);
            }

            // Checks once more so that the settled status is what gets returned.
            return await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>();
        }
    }
}
