/*
 * A settable bag for the register retread page. It matches RegisterNewTirePageArgs but adds a
 * fleet retread id and has no NavigateFrom field.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class RegisterRetreadPageArgs
    {
        public string OldNavigationParameter { get; set; }
        public int FleetRetreadId { get; set; }
        public int FleetId { get; set; }
        public int DepotId { get; set; }
        public int ScrappedInspectionId { get; set; }
        public ScrappedInspectionGroup ScrappedInspectionGroup { get; set; }
    }
}
