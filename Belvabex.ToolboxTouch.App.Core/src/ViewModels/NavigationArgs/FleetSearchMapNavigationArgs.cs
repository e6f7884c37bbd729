/*
 * The argument type for the fleet search map page; it carries no data at all.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class FleetSearchMapNavigationArgs
    {
        public FleetSearchMapNavigationArgs()
        {
        }
    }
}
