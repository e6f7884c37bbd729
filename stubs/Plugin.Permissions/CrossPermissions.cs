// Stand-in for Plugin.Permissions (CrossPermissions.Current, the permission classes, and the
// Permission / PermissionStatus enums in .Abstractions). There is no device asking the user here:
// every permission is Granted unless a status is set for it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Calendar,
        Camera,
        Contacts,
        Location,
        Microphone,
        Phone,
        Photos,
        Reminders,
        Sensors,
        Sms,
        Storage,
        Speech,
        LocationAlways,
        LocationWhenInUse,
        MediaLibrary
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }

    public interface IPermissions
    {
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
    }
}

namespace Plugin.Permissions
{
    public class BasePermission
    {
        protected BasePermission(Permission permission)
        {
            Permission = permission;
        }

        public Permission Permission { get; }
    }

    public class LocationPermission : BasePermission
    {
        public LocationPermission()
            : base(Permission.Location)
        {
        }
    }

    public static class CrossPermissions
    {
        private static readonly Lazy<IPermissions> Implementation = new Lazy<IPermissions>(() => new PermissionsImplementation());

        /// <summary>
        /// Fixed at true in this stub; the plugin reports false where it has no implementation for
        /// the platform.
        /// </summary>
        public static bool IsSupported => true;

        public static IPermissions Current => Implementation.Value;
    }

    public class PermissionsImplementation : IPermissions
    {
        private readonly ConcurrentDictionary<Permission, PermissionStatus> _statuses = new ConcurrentDictionary<Permission, PermissionStatus>();

        /// <summary>Sets what a check or request of the permission answers (default Granted).</summary>
        public void SetStatus(Permission permission, PermissionStatus status) => _statuses[permission] = status;

        private PermissionStatus StatusOf(Permission permission)
            => _statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;

        /// <summary>
        /// The plugin takes this answer from Android and gives false on iOS; this stub answers true
        /// exactly when the status set for the permission is Denied.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
            => Task.FromResult(StatusOf(permission) == PermissionStatus.Denied);

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
            => Task.FromResult(StatusOf(new T().Permission));

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
            => Task.FromResult(StatusOf(new T().Permission));
    }
}
