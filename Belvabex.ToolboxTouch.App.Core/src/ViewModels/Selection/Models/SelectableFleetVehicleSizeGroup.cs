/*
 * Adapts an object that carries a vehicle layout's permitted tire sizes to Selectable, listing
 * every permitted size as the display text and using the object's Id as the key.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System.Linq;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableFleetVehicleSizeGroup : Selectable
    {
        private readonly IHasFleetVehicleLayoutWithPermittedTireSizes fleetVehicleSizeGroup;

        public SelectableFleetVehicleSizeGroup(IHasFleetVehicleLayoutWithPermittedTireSizes fleetVehicleSizeGroup)
        {
            this.fleetVehicleSizeGroup = fleetVehicleSizeGroup;
        }

        /// <summary>
        /// Each size becomes one line of the form "AxleCode - SizeName". A missing Size gives an
        /// empty name, so axle code "A1" with no Size gives "A1 - ".
        /// </summary>
        public override string DisplayText => string.Join(System.Environment.NewLine,
            fleetVehicleSizeGroup.FleetVehiclePermittedSizes.Select(size => $"{size.AxleCode} - {size.Size?.Name}"));

        public override int? Id => fleetVehicleSizeGroup.Id;
    }
}
