/*
 * Prepares a set of vehicles for display by loading the shared lookup data once and then
 * populating every vehicle through the injected IVehiclePopulator. PopulateVehicles loads layouts,
 * mappings, makers and first-axle standards concurrently. It then loads the fleet vehicle types,
 * which needs the layouts already loaded. The lookups are held in fields that each
 * PopulateVehicles call overwrites. The class's own Populate simply forwards to the injected
 * populator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive.Linq;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Vehicles;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Services.Vehicles
{
    public class VehiclePopulatorService : IVehiclePopulatorService, IVehiclePopulator
    {
        private readonly User user;

        private List<VehicleLayout> vehicleLayouts;
        private List<ViewVehicleTypeNewVehicleLayoutMapping> vehicleMappings;
        private List<FleetVehicleType> fleetVehicleTypes;
        private IReadOnlyCollection<Maker> vehicleMakers;
        private List<VehicleStandard> firstAxlesStandards;

        private readonly IMasterService masterService;
        private readonly IFleetService fleetService;
        private readonly IVehicleSqlLiteRepository vehicleSqlLiteRepository;
        private readonly IVehiclePopulator vehiclePopulator;

        public VehiclePopulatorService(
            IAccountService accountService,
            IMasterService masterService,
            IFleetService fleetService,
            IVehicleSqlLiteRepository vehicleSqlLiteRepository,
            IVehiclePopulator vehiclePopulator)
        {
            // The current user is read once here and passed to every Populate call.
            user = accountService.CurrentUser;
            this.masterService = masterService;
            this.fleetService = fleetService;
            this.vehicleSqlLiteRepository = vehicleSqlLiteRepository;
            this.vehiclePopulator = vehiclePopulator;
        }

        public async Task<List<Vehicle>> PopulateVehicles(IEnumerable<Vehicle> vehicles, int fleetId)
        {
            await Task.WhenAll(
                LoadVehicleLayouts(),
                LoadVehicleMappings(),
                LoadVehicleMakers(),
                LoadPolicyForFirstAxle(fleetId));

            // Must follow the WhenAll above, because it is given the already loaded
            // vehicleLayouts.
            fleetVehicleTypes = await fleetService.GetAllFleetVehicleTypesAsync(fleetId, vehicleLayouts);

            // Select is lazy, so the Populate calls start only when Task.WhenAll enumerates the
            // sequence, one task per vehicle.
            var tasks = vehicles.Select(v => vehiclePopulator.Populate(user, vehicleLayouts, vehicleMappings, fleetVehicleTypes, vehicleMakers, firstAxlesStandards, v));

            var result = await Task.WhenAll(tasks.AsParallel());

            // The populated vehicles are returned sorted ascending by Number, whatever order they
            // came in.
            return result.OrderBy(x => x.Number).ToList();
        }

        public Task<Vehicle> Populate(
            User user,
            IEnumerable<VehicleLayout> vehicleLayout,
            IEnumerable<ViewVehicleTypeNewVehicleLayoutMapping> mappingList,
            IEnumerable<FleetVehicleType> vehicleTypeList,
            IEnumerable<Maker> makerList, 
            IEnumerable<VehicleStandard> vehicleStandards, 
            Vehicle vehicle
        )
        {
            return vehiclePopulator.Populate(user, vehicleLayout, mappingList, vehicleTypeList, makerList, vehicleStandards, vehicle);
        }

        private async Task LoadVehicleLayouts()
        {
            vehicleLayouts = await masterService.GetVehicleLayoutAsync();
        }

        private async Task LoadVehicleMappings()
        {
            vehicleMappings = await fleetService.GetVehicleTypeNewVehicleLayoutMapping();
        }

        private async Task LoadVehicleMakers()
        {
            vehicleMakers = await masterService.GetMakersAsync();
        }

        /// <summary>
        /// These fleet standards become the list that each vehicle's maintenance policy check
        /// searches.
        /// </summary>
        private async Task LoadPolicyForFirstAxle(int fleetId)
        {
            firstAxlesStandards = await vehicleSqlLiteRepository.GetFirstVehicleStandardForVehicleByFleetIdAsync(fleetId);
        }
    }
}
