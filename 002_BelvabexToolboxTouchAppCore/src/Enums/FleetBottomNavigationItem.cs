namespace Belvabex.ToolboxTouch.App.Core.Enums
{
    /// <summary>
    /// Values start at 1, so default(FleetBottomNavigationItem), which is 0, matches no item.
    /// </summary>
    public enum FleetBottomNavigationItem
    {
        PROFILE = 1,
        INSTA = 2,
        OOSTA = 3,
        TRACKER = 4,
        YARDCHECK = 5,
        // Not bottom-bar tabs: the position before any tab was chosen, and the fleets (carriers) page.
        Report = 6,
        Carriers = 7
    }
}
