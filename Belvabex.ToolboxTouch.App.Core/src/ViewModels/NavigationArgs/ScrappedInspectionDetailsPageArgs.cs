/*
 * A settable bag for the scrapped inspection details page. It holds fleet, depot, inspection, new
 * tire and retread ids, the group, and flags for a new inspection and for arriving from the add
 * group page.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class ScrappedInspectionDetailsPageArgs
    {
        public bool IsNewInspection { get; set; }
        public int FleetId { get; set; }
        public int DepotId { get; set; }
        public int ScrappedInspectionId { get; set; }
        public int FleetNewTireId { get; set; }
        public int FleetRetreadId { get; set; }
        public bool IsNavigateFromAddScrappedInspectionGroupPage { get; set; }
        public ScrappedInspectionGroup ScrappedInspectionGroup { get; set; }
    }
}
