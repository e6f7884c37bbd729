/*
 * Holds one inspection group and its inspections from a yard check sync; the list is null until
 * assigned.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System.Collections.Generic;

    public class YardCheckSyncResponseModel
    {
        public UntrackedVehicleInspectionGroup UntrackedVehicleInspectionGroup { get; set; }

        public List<UntrackedInspection> UntrackedInspections { get; set; }
    }
}
