namespace Belvabex.ToolboxTouch.Domain.Enums.Permissions
{
    /// <summary>
    /// Enumeration for permission status
    /// </summary>
    public enum ToolboxPermissionStatus
    {
        //
        // Summary:
        //     Permission has been granted by the user.
        Granted = 0,
        //
        // Summary:
        //     Permission was denied by the user.
        Denied = 1,
        //
        // Summary:
        //     The permission is in an unknown state.
        Unknown = 2
    }
}
