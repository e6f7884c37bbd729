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
        // Positions set before a fleet's page opens (the app's start, the fleets (carriers) list):
        // the fleet's page then opens on Profile, as MainPageViewModel starts a fresh entry there.
        Report = PROFILE,
        Carriers = PROFILE
    }
}
