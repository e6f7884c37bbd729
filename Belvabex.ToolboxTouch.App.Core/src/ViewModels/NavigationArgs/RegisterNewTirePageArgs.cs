/*
 * A settable bag for the register new tire page. It carries fleet and depot ids, the scrapped
 * inspection context, the page it was opened from and an older string navigation parameter.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class RegisterNewTirePageArgs
    {
        public string OldNavigationParameter { get; set; }
        public int FleetId { get; set; }
        public int DepotId { get; set; }
        public RegisterNewTirePageNavParent NavigateFrom { get; set; }
        public int ScrappedInspectionId { get; set; }
        public ScrappedInspectionGroup ScrappedInspectionGroup { get; set; }
    }
}
