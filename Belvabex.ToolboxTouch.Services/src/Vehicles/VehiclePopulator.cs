/*
 * Fills the display fields of one vehicle from lookup lists supplied by the caller. These fields
 * are the type name, layout, chassis, wheel count, maker, image, last inspection text and
 * maintenance policy flag, plus, for vehicles created during an inspection, whether the vehicle
 * may be deleted. Each lookup takes the first match, and a missing match leaves the related fields
 * untouched. The fleet vehicle type found by FleetVehicleTypeId drives both the layout and the
 * mapping lookups, so without it no image or type name is set. The vehicle passed in is changed in
 * place and returned.
 */
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Vehicles;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Services.Vehicles
{
    public class VehiclePopulator : IVehiclePopulator
    {
        private readonly IVehicleSqlLiteRepository vehicleSqlLiteRepository;
        private readonly IVehicleLastInspectionDatePopulator lastInspectionDatePopulator;
        private readonly IPlatformService platformService;        

        public VehiclePopulator(
            IVehicleSqlLiteRepository vehicleSqlLiteRepository,
            IVehicleLastInspectionDatePopulator lastInspectionDatePopulator,
            IPlatformService platformService
        )
        {
            this.lastInspectionDatePopulator = lastInspectionDatePopulator;
            this.platformService = platformService;
            this.vehicleSqlLiteRepository = vehicleSqlLiteRepository;
        }

        public async Task<Vehicle> Populate(
            User user,
            System.Collections.Generic.IEnumerable<VehicleLayout> vehicleLayout,
            System.Collections.Generic.IEnumerable<ViewVehicleTypeNewVehicleLayoutMapping> mappingList,
            System.Collections.Generic.IEnumerable<FleetVehicleType> vehicleTypeList,
            System.Collections.Generic.IEnumerable<Maker> makerList,
            System.Collections.Generic.IEnumerable<VehicleStandard> vehicleStandards,
            Vehicle vehicle
        )
        {
            var vehicleTypeTemp = vehicleTypeList.FirstOrDefault(a => a.Id == vehicle.FleetVehicleTypeId);
            // The layout and mapping lookups depend on the vehicle type found above; when that is
            // null, both find nothing.
            var temp = vehicleLayout.FirstOrDefault(a => vehicleTypeTemp != null && a.Id == vehicleTypeTemp.VehicleLayoutId);
            // A mapping must match both the new type id and the layout id of the fleet vehicle
            // type.
            var mapping = mappingList.FirstOrDefault(x => vehicleTypeTemp != null && x.VehicleTypeNewId == vehicleTypeTemp.VehicleTypeNewId && x.VehicleLayoutId == vehicleTypeTemp.VehicleLayoutId);
            var makertemp = makerList.FirstOrDefault(a => a.Id == vehicle.MakerId);

            await SetCanDelete(vehicle);

            if (mapping != null)
            {
                vehicle.VehicleTypeName = mapping.VehicleType;
            }

            if (vehicleTypeTemp != null)
            {
                vehicle.VehicleLayoutId = vehicleTypeTemp.VehicleLayoutId;
                vehicle.ChassisTypeName = vehicleTypeTemp.ChassisTypeName;
                vehicle.WheelCountName = vehicleTypeTemp.WheelCountName;
            }

            if (makertemp != null)
            {
                vehicle.MakerName = makertemp.Name;
            }

            lastInspectionDatePopulator.SetLastInspectionDateTimeText(user, vehicle);

            // The light theme uses Photopath; every other theme uses PhotoPathDarkTheme.
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
            {
                if (temp != null)
                {
                    vehicle.ImageSource = await platformService.GetVehicleLayoutPhoto(temp.Photopath);
                }
            }
            else
            {
                if (temp != null)
                {
                    vehicle.ImageSource = await platformService.GetVehicleLayoutPhoto(temp.PhotoPathDarkTheme);
                }
            }

            // True when any standard in the list belongs to this vehicle; an empty list gives
            // false.
            vehicle.HasMaintenancePolicy = vehicleStandards.Any(vs => vs.IndividualVehicleId == vehicle.Id);

            return vehicle;
        }

        /// <summary>
        /// Only vehicles created during an inspection have CanDelete set; for any other vehicle it
        /// keeps its prior value. The three sync checks run together, and CanDelete is true only
        /// when none of them reports synced data.
        /// </summary>
        private async Task SetCanDelete(Vehicle vehicle)
        {
            if (!vehicle.CreatedDuringInspectionId.HasValue)
            {
                return;
            }
            var results = await Task.WhenAll(
                vehicleSqlLiteRepository.IsSyncedTrackerInspectionForVehicle(vehicle),
                vehicleSqlLiteRepository.IsSyncedUntrackedInspectionForVehicle(vehicle),
                vehicleSqlLiteRepository.IsSyncedOdometerForVehicle(vehicle));

            vehicle.CanDelete = results.All(i => !i);
        }        
    }
}
