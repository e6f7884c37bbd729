namespace Belvabex.ToolboxTouch.Domain.Enums.Permissions
{
    /// <summary>
    /// Enumeration for permission types used in ToolBox
    /// </summary>
    public enum ToolboxPermission
    {
        //
        // Summary:
        //     Permits an app to use location services while the app is in the foreground.
        LocationWhenInUse = 0
    }
}
