/*
 * Adapts a FleetModel for selection and fleet filtering; FleetId reads the Value of the nullable
 * Id, which is the fleet's own Id, so each fleet is its own filter key.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableFleetModel : Selectable, IFleetSelectable
    {
        public SelectableFleetModel(FleetModel fleet)
        {
            Fleet = fleet;
        }

        public override string DisplayText => Fleet.Name;

        public override int? Id => Fleet.Id;

        public override string AdditionalText { get; }
        public int FleetId => Id.Value;

        FleetModel Fleet { get; }
    }
}
