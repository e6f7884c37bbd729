/*
 * Adapts a FleetVehicleDefault to Selectable: its Name is the display text and its Id is the key,
 * both read from the wrapped object on each access.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectablePolicy : Selectable
    {
        private readonly FleetVehicleDefault policy;

        public SelectablePolicy(FleetVehicleDefault fleetVehicleDefault)
        {
            this.policy = fleetVehicleDefault;
        }

        public override int? Id => policy.Id;

        public override string DisplayText => policy.Name;
    }
}
