/*
 * Adapts a FleetRetread to the shared Selectable shape: its product name is the display text and
 * its Id is the selection key, both read from the wrapped retread on each access.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableFleetRetread : Selectable
    {
        private readonly FleetRetread fleetRetread;

        public SelectableFleetRetread(FleetRetread fleetNewTire)
        {
            fleetRetread = fleetNewTire;
        }

        public override string DisplayText => fleetRetread.ProductName;

        public override int? Id => fleetRetread.Id;
    }
}
