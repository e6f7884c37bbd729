/*
 * Adapts a FleetNewTire to the shared Selectable shape: its product name is the display text and
 * its Id is the selection key, both read from the wrapped tire on each access.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableFleetNewTire : Selectable
    {
        private readonly FleetNewTire fleetNewTire;

        public SelectableFleetNewTire(FleetNewTire fleetNewTire)
        {
            this.fleetNewTire = fleetNewTire;
        }

        public override string DisplayText => fleetNewTire.ProductName;

        public override int? Id => fleetNewTire.Id;
    }
}
