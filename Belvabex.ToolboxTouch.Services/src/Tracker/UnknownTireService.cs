/*
 * Creates placeholder "unknown" tracked tires and mounts them on vehicles. GenerateUnknownTire
 * saves one in-stock tire linked to the fleet's unknown new-tire entry, under a generated tire
 * number, and records its InStock movement. MountUnknownTiresOnVehicle acts only on vehicles that
 * have no inspections yet. It gets or creates a same-day odometer reading once, then generates and
 * mounts one unknown tire for each layout position, leaving out spare positions unless the vehicle
 * allows spare tracking.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.Services.Tracker
{
    public class UnknownTireService : IUnknownTireService
    {
        private readonly IFleetService fleetService;
        private readonly ITrackedTireService trackedTireService;
        private readonly IAccountService accountService;
        private readonly IMasterService masterService;
        private readonly IInspectionService inspectionService;

        public UnknownTireService(IFleetService fleetService, ITrackedTireService trackedTireService, IAccountService accountService, IMasterService masterService, IInspectionService inspectionService)
        {
            this.fleetService = fleetService;
            this.trackedTireService = trackedTireService;
            this.accountService = accountService;
            this.masterService = masterService;
            this.inspectionService = inspectionService;
        }

        /// <summary>
        /// Returns null when the fleet has no unknown new-tire entry or when the save reports
        /// failure, so callers must expect a null tire.
        /// </summary>
        public async Task<TrackedTire> GenerateUnknownTire(int fleetId, Vehicle vehicle, string wheelPosition)
        {
            // vehicle.DepotId.Value throws if the vehicle has no depot, so a depot is a
            // precondition.
            var selectedDepot = await fleetService.GetDepotAsync(vehicle.DepotId.Value);
            var unknownFleetNewTire = await fleetService.GetUnknownFleetNewTireId(fleetId);
            if (unknownFleetNewTire != null)
            {
                var unknownTire = new TrackedTire();
                // The id comes from the tracked tire service before saving, and both the stock
                // time and the initial stock time are set to the current UTC time.
                unknownTire.Id = await trackedTireService.GetNextNewTrackedTireIdAsync();
                unknownTire.TireNumber = GenerateTrackedTireNumber(fleetId, selectedDepot, vehicle, wheelPosition);
                unknownTire.FleetNewTireId = unknownFleetNewTire.Id;
                unknownTire.FleetDepotId = vehicle.DepotId.Value;
                unknownTire.StockDateTime = DateTime.UtcNow;
                unknownTire.Status = (byte)TrackedTireStatus.InStock;
                unknownTire.IsUnknownTire = true;
                unknownTire.InitialStockDateTime = DateTime.UtcNow;
                if (await trackedTireService.SaveTrackedTireAsync(unknownTire))
                {
                    // Movement history is written only after the tire itself saved successfully.
                    await inspectionService.CreateAndSaveTrackedTireMovementHistoryAsync(unknownTire.Id, TrackedTireMovementActivityStatus.InStock, DateTime.UtcNow, null);
                    return unknownTire;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills every eligible position of a vehicle with an unknown tire.
        /// </summary>
        public async Task MountUnknownTiresOnVehicle(Vehicle vehicle)
        {
            List<TrackedTireInspection> trackedTireInspections = await inspectionService.GetTrackedTireInspectionsByIndividualVehicleIdAsync(vehicle.Id);
            // Any existing inspection stops the whole method, so a vehicle that already has
            // tracked tires is never partially filled.
            if (trackedTireInspections.Any())
            {
                return;
            }
            var vehicleLayoutId = (await fleetService.GetFleetVehicleTypeAsync(vehicle.FleetVehicleTypeId)).VehicleLayoutId;
            var vehicleLayoutMPs = await masterService.GetVehicleLayoutMountingPositionsAsync(vehicleLayoutId);
            // Spare positions are dropped unless the vehicle allows spare tracking.
            if (!vehicle.AllowSpareTracking)
            {
                vehicleLayoutMPs = vehicleLayoutMPs.Where(vlmp => !vlmp.IsSpareTire).ToList();
            }
            var fleetId = await fleetService.GetFleetIdByDepotIdAsync(vehicle.DepotId);
            var country = await accountService.GetUserCountryAsync();
            var preferedMountingPositionDesc = country?.PreferredMountingPositionDesc;
            // One odometer reading is obtained before the loop and shared by every mount.
            var odometer = await CreateOdometerForVehicle(vehicle);

            foreach (var mp in vehicleLayoutMPs)
            {
                // This picks the same US-or-standard description as TireMoveService. When the
                // country is null, the preference is null and Description is used.
                var position = preferedMountingPositionDesc == (byte)MountingPositionDesc.US ? mp.USDescription : mp.Description;
                var unknownTire = await GenerateUnknownTire(fleetId, vehicle, position);
                // A position whose tire could not be generated is skipped and stays empty.
                if (unknownTire != null)
                {
                    var trackedInspection = CreateTrackedTireInspectionForVehicleMountingPosition(vehicle.Id, mp.MountingPositionCode, unknownTire.Id);

                    await inspectionService.MountTireAsync(odometer, trackedInspection);
                }
            }
        }

        /// <summary>
        /// Joins the parts with dashes, using seven zeros when the depot has no SAPAccount. For
        /// example, fleet 12, no SAPAccount, vehicle "V7" and position "LF" give
        /// "UNKN-12-0000000-V7-LF-" followed by the current Unix seconds, so numbers differ between
        /// calls made in different seconds.
        /// </summary>
        private string GenerateTrackedTireNumber(int fleetId, Depot depot, Vehicle vehicle, string wheelPosition)
        {
            string tireNumber = string.Format("UNKN-{0}", fleetId);

            if (depot.SAPAccount.HasValue)
            {
                tireNumber += string.Format("-{0}", depot.SAPAccount);
            }
            else
            {
                tireNumber += "-0000000";
            }

            tireNumber += string.Format("-{0}-{1}-{2}", vehicle.Number, wheelPosition, DateTimeOffset.Now.ToUnixTimeSeconds());
            return tireNumber;
        }

        /// <summary>
        /// Returns the vehicle's latest reading if it is dated today by local date. Otherwise it
        /// creates and saves a new reading for now.
        /// </summary>
        private async Task<OdometerReading> CreateOdometerForVehicle(Vehicle vehicle)
        {
            var odometer = (await masterService.GetOdometerReadingByIndividualVehicleIdAsync(vehicle.Id))
                .OrderByDescending(x => x.DateTime)
                .FirstOrDefault();

            // With no readings at all, odometer is null and the comparison is null != today, which
            // is true, so a new reading is created.
            if (odometer?.DateTime.Date != DateTime.Now.Date)
            {
                var res = await inspectionService.GetOdometerReadingwithMinimumId();
                // The new id is one below the smallest existing id, or -1 if none is returned. For
                // example, a minimum of -3 gives -4. IsDamaged takes TrackByMileage and
                // isDamagedByHours takes TrackByHours, each false when unset.
                odometer = new OdometerReading
                {
                    Id = res != null ? res.Id - 1 : -1,
                    DateTime = DateTime.Now,
                    IndividualVehicleId = vehicle.Id,
                    IsDamaged = vehicle.TrackByMileage.GetValueOrDefault(),
                    isDamagedByHours = vehicle.TrackByHours.GetValueOrDefault(),
                    IsReplaced = false,
                    isReplacedByHours = false
                };

                await inspectionService.SaveOdometerReading(odometer);
            }

            return odometer;
        }

        /// <summary>
        /// Builds the minimal OnVehicle inspection for a newly generated tire. Cap and external
        /// valve are set to true, and no fitment odometer id is set, since the odometer is passed
        /// to MountTireAsync separately.
        /// </summary>
        private TrackedTireInspection CreateTrackedTireInspectionForVehicleMountingPosition(int individualVehicleId, string mountingPositionCode, int trackedTireId)
        {
            return new TrackedTireInspection()
            {
                FitmentIsCapPresent = true,
                FitmentIsExtValve = true,
                IndividualVehicleId = individualVehicleId,
                MountingPositionCode = mountingPositionCode,
                TrackedTireId = trackedTireId,
                TrackedTireStatusId = ((int)TrackedTireStatus.OnVehicle).ToString(),
            };
        }
    }
}
