/*
 * Removes a vehicle and the local records tied to it, then, when the device is online, uploads the
 * vehicle to the server before deleting the local vehicle row. DeleteVehicle first starts reading
 * the vehicle's standards and axle details. It then runs four local deletions side by side:
 * tracked tire inspections, fitment histories, yard check inspections and the soft delete of the
 * vehicle itself. Odometer readings are removed only after those finish. The vehicle row is hard
 * deleted only after an upload that reports no error, so when offline, or when the upload fails,
 * the vehicle stays soft deleted.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Vehicles;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Services.Vehicles
{
    public class VehicleDeletionService : IVehicleDeletionService
    {
        private readonly IUntrackedInspectionSqlLiteRepository untrackedInspectionSqlLiteRepository;
        private readonly ITrackedTireSqlLiteRepository trackedTireSqlLiteRepository;
        private readonly IVehicleSqlLiteRepository vehicleSqlLiteRepository;
        private readonly IInspectionSqlLiteRepository inspectionSqlLiteRepository;
        private readonly IVehicleHttpRepository vehicleHttpRepository;
        private readonly IPlatformService platformService;

        public VehicleDeletionService(
            IUntrackedInspectionSqlLiteRepository untrackedInspectionSqlLiteRepository,
            ITrackedTireSqlLiteRepository trackedTireSqlLiteRepository,
            IVehicleSqlLiteRepository vehicleSqlLiteRepository,
            IInspectionSqlLiteRepository inspectionSqlLiteRepository,
            IVehicleHttpRepository vehicleHttpRepository,
            IPlatformService platformService
        )
        {
            this.untrackedInspectionSqlLiteRepository = untrackedInspectionSqlLiteRepository;
            this.trackedTireSqlLiteRepository = trackedTireSqlLiteRepository;
            this.vehicleSqlLiteRepository = vehicleSqlLiteRepository;
            this.inspectionSqlLiteRepository = inspectionSqlLiteRepository;
            this.vehicleHttpRepository = vehicleHttpRepository;
            this.platformService = platformService;
        }

        public async Task DeleteVehicle(Vehicle vehicle)
        {
            // Both reads start here but are awaited only if an upload takes place; when offline
            // their results go unused.
            var vehicleStandardsTask = vehicleSqlLiteRepository.GetVehicleStandardsByVehicleIdAsync(vehicle.Id);
            var vehicleAxleDetailsTask = vehicleSqlLiteRepository.GetVehicleAxleDetailsAsync(vehicle.Id);

            // The four deletions run concurrently; if any of them throws, awaiting WhenAll
            // rethrows, and the odometer step and the upload are skipped.
            await Task.WhenAll(new List<Task>
            {
                DeleteTrackerInspectionFor(vehicle.Id),
                DeleteFitmentHistoriesFor(vehicle.Id),
                DeleteInstaAndYardCheckInspectionsFor(vehicle),
                vehicleSqlLiteRepository.SoftDeleteVehicle(vehicle)
            });

            // Runs only after every task in the WhenAll above has completed.
            await DeleteOdometerReadingsFor(vehicle.Id);

            if (await platformService.IsConnectedToNetwork())
            {
                var result = await vehicleHttpRepository.UploadVehicleAsync(vehicle, await vehicleStandardsTask, await vehicleAxleDetailsTask, false);

                // A null result, or one with HasError set, keeps the soft-deleted row in local
                // storage.
                if (result != null && !result.HasError)
                {
                    // The hard delete happens only once the server has accepted the upload.
                    await vehicleSqlLiteRepository.DeleteVehicleAsync(vehicle.Id);
                }
            }
        }

        /// <summary>
        /// Deletes the vehicle's odometer readings one at a time, awaiting each delete before
        /// starting the next; an empty list deletes nothing.
        /// </summary>
        private async Task DeleteOdometerReadingsFor(int vehicleId)
        {
            var odometerReadings = await trackedTireSqlLiteRepository.GetOdometerReadingsByVehicleId(vehicleId);

            foreach (var odometerReading in odometerReadings)
            {
                await trackedTireSqlLiteRepository.DeleteOdoMeterReadingLocallyAsync(odometerReading.Id);
            }
        }

        /// <summary>
        /// For each tracked tire inspection of the vehicle, looks up its tire. When that tire's
        /// Status is 2, the inspection is first passed to DemountTireAndSetInspectionDelete. In
        /// every case the inspection is then deleted locally.
        /// </summary>
        private async Task DeleteTrackerInspectionFor(int vehicleId)
        {
            var inspections = await trackedTireSqlLiteRepository.GetTrackedTireInspectionByIndividualVehicleId(vehicleId);

            foreach (var inspection in inspections)
            {
                var tire = await trackedTireSqlLiteRepository.GetTrackedTireByIdAsync(inspection.TrackedTireId);

                if (tire.Status == 2)
                {
                    await inspectionSqlLiteRepository.DemountTireAndSetInspectionDelete(inspection);
                }

                await trackedTireSqlLiteRepository.DeleteTrackedTireInspectionLocallyAsync(inspection.Id);
            }
        }

        /// <summary>
        /// Deletes the vehicle's fitment histories one after another.
        /// </summary>
        private async Task DeleteFitmentHistoriesFor(int vehicleId)
        {
            var fitmentHistories = await trackedTireSqlLiteRepository.GetTrackedTireFitmentHistoryByIndividualVehicleId(vehicleId);

            foreach (var fitmentHistory in fitmentHistories)
            {
                await trackedTireSqlLiteRepository.DeleteTrackedTireFitmentHistoryLocallyAsync(fitmentHistory.Id);
            }
        }

        /// <summary>
        /// For each yard check untracked inspection, the detail and info deletions run together,
        /// and the inspection record itself is deleted only after both finish.
        /// </summary>
        private async Task DeleteInstaAndYardCheckInspectionsFor(Vehicle vehicle)
        {
            var inspections = await untrackedInspectionSqlLiteRepository.GetYardCheckUntrackedInspectionsByVehicleId(vehicle.Id);

            foreach (var inspection in inspections)
            {
                // DeleteUntrackedInspectionInfo receives the vehicle id rather than the inspection
                // id, so every pass of the loop calls it with the same value.
                await Task.WhenAll(
                    new List<Task>
                    {
                        untrackedInspectionSqlLiteRepository.DeleteUntrackedInspectionDetails(inspection.Id),
                        untrackedInspectionSqlLiteRepository.DeleteUntrackedInspectionInfo(vehicle.Id),
                    });

                await untrackedInspectionSqlLiteRepository.DeleteUntrackedInspection(inspection);
            }
        }
    }
}
