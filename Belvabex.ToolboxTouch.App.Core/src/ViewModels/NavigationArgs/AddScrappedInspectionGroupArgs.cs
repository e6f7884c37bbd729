/*
 * Carries what the add-scrapped-inspection-group page needs. One constructor is for a new record
 * and takes a depot id and a fleet id. The other is for an existing group, and IsNewRecord records
 * which constructor was used.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class AddScrappedInspectionGroupArgs
    {
        public AddScrappedInspectionGroupArgs(int depotId, int fleetId)
        {
            this.DepotId = depotId;
            this.FleetId = fleetId;
            this.IsNewRecord = true;
        }

        /// <summary>
        /// FleetId stays 0 on this path, so the group object is the only fleet context.
        /// </summary>
        public AddScrappedInspectionGroupArgs(int depotId, ScrappedInspectionGroup scrappedInspectionGroup)
        {
            this.DepotId = depotId;
            this.ScrappedInspectionGroup = scrappedInspectionGroup;
            this.IsNewRecord = false;
        }

        public int DepotId { get; }
        public int FleetId { get; }
        public bool IsNewRecord { get; }
        public ScrappedInspectionGroup ScrappedInspectionGroup { get; }
    }
}
