/*
 * Adapts a Vehicle to Selectable, showing its Number and using its Id as the key.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableVehicle : Selectable
    {
        private readonly Vehicle vehicle;

        public SelectableVehicle(Vehicle vehicle)
        {
            this.vehicle = vehicle;
        }

        public override string DisplayText => vehicle.Number;

        public override int? Id => vehicle.Id;
    }
}
