/*
 * Puts Size objects back on the permitted sizes of all size groups in a fleet vehicle type,
 * matching each entry's SizeId against a supplied list, and so undoes the remover.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Linq;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class FleetVehicleTypeFleetSizeGroupSizeAddition
    {
        private FleetVehicleType fleetVehicleType;
        private IEnumerable<Size> sizes;

        public FleetVehicleTypeFleetSizeGroupSizeAddition(FleetVehicleType fleetVehicleType, IEnumerable<Size> sizes)
        {
            this.fleetVehicleType = fleetVehicleType;
            this.sizes = sizes;
        }

        /// <summary>
        /// Only entries whose Size is null are filled; an id missing from sizes gets null from
        /// FirstOrDefault. ToList is needed because ForEach is a List method.
        /// </summary>
        public void Execute()
        {
            fleetVehicleType.FleetVehicleSizeGroups
                .SelectMany(g => g.FleetVehicleSizeGroupRef.FleetVehiclePermittedSizes)
                .Where(permittedTireSize => permittedTireSize.Size == null)
                .ToList()
                .ForEach(permittedTireSize =>
                {
                    permittedTireSize.Size = sizes.FirstOrDefault(s => s.Id == permittedTireSize.SizeId);
                });
        }
    }
}
