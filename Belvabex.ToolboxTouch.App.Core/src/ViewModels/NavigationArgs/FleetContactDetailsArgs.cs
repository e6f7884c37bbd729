/*
 * A settable bag for the fleet contact details page, holding an optional fleet id, a fleet and a
 * page navigation parameter.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Helpers;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class FleetContactDetailsArgs
    {
        public int? FleetId { get; set; }
        public Fleet Fleet { get; set; }
        public PageNavigationParameter PageNavigationParameter { get; set; }
    }
}
