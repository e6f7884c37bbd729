/*
 * Sets Size to null on the permitted sizes of all size groups in a fleet vehicle type, leaving
 * SizeId unchanged so the addition class can match them again.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Linq;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class FleetVehicleTypeFleetSizeGroupSizeRemover
    {
        private FleetVehicleType fleetVehicleType;
        public FleetVehicleTypeFleetSizeGroupSizeRemover(FleetVehicleType fleetVehicleType)
        {
            this.fleetVehicleType = fleetVehicleType;
        }

        /// <summary>
        /// No filter is applied; each group's ref and its permitted sizes must be non-null or
        /// SelectMany throws.
        /// </summary>
        public void Execute()
        {
            fleetVehicleType.FleetVehicleSizeGroups
                .SelectMany(g => g.FleetVehicleSizeGroupRef.FleetVehiclePermittedSizes)
                .ToList()
                .ForEach(permittedTireSize =>
                {
                    permittedTireSize.Size = null;
                });
        }
    }
}
