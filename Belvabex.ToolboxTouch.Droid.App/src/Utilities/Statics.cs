/*
 * Holds one app-wide bottom navigation selection, which starts at Report.
 */
using Belvabex.ToolboxTouch.App.Core.Enums;

namespace Belvabex.ToolboxTouch.Droid.App.Utilities
{
    public static class Statics
    {
        public static FleetBottomNavigationItem menuOrder = FleetBottomNavigationItem.Report;
    }
}
