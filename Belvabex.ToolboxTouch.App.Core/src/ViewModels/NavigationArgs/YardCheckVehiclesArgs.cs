/*
 * The depot, inspection group and new-yard-check flag passed to the yard check vehicles page.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class YardCheckVehiclesArgs
    {
        public Depot Depot { get; set; }
        public UntrackedVehicleInspectionGroup InspectionGroup { get; set; }
        public bool IsNewYardCheck { get; set; }
    }
}
