using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Services
{
    /// <summary>
    /// Tracker inspections, tyre mounting and odometer readings of an individual vehicle, over the
    /// local inspection store: everything is saved on the device and goes to the server with the
    /// next up-sync. The current user's name is stamped on what is saved.
    /// </summary>
    public class InspectionService : IInspectionService
    {
        private readonly IInspectionSqlLiteRepository inspectionSqlLiteRepository;
        private readonly IAccountService accountService;
        private readonly ITrackedTireSqlLiteRepository trackedTireSqlLiteRepository;

        public InspectionService(IInspectionSqlLiteRepository inspectionSqlLiteRepository, IAccountService accountService, ITrackedTireSqlLiteRepository trackedTireSqlLiteRepository)
        {
            this.inspectionSqlLiteRepository = inspectionSqlLiteRepository;
            this.accountService = accountService;
            this.trackedTireSqlLiteRepository = trackedTireSqlLiteRepository;
        }

        private string CurrentUserName => accountService.CurrentUser?.UserName;

        /// <summary>
        /// A reading must fit between the vehicle's previous and next readings, and may not grow
        /// faster than the per-day limit since the previous one. The first failing check decides
        /// the status; the limit is only checked once the reading fits.
        /// </summary>
        public async Task<OdometerReadingSaveStatus> IsOdometerReadingValueValidForUpdateAsync(OdometerReading odometerReading)
        {
            var status = await inspectionSqlLiteRepository.IsOdometerReadingValueValidForUpdateAsync(odometerReading);
            if (status == OdometerReadingSaveStatus.Success)
            {
                status = await inspectionSqlLiteRepository.IsOdometerReadingDeltaValidForUpdateAsync(odometerReading);
            }
            return status;
        }

        public async Task<List<TrackedTireInspection>> GetTrackedTireInspectionsByIndividualVehicleIdAsync(int individualVehicleId)
        {
            return await inspectionSqlLiteRepository.GetTrackedTireInspectionsByIndividualVehicleIdAsync(individualVehicleId);
        }

        /// <summary>
        /// Mounts the inspection's tyre at its position, as last updated by the current user (and
        /// created by them when the inspection names no creator).
        /// </summary>
        public async Task<Result> MountTireAsync(OdometerReading reading, TrackedTireInspection inspection)
        {
            if (inspection != null)
            {
                inspection.CreatedBy = inspection.CreatedBy ?? CurrentUserName;
                inspection.LastUpdateBy = CurrentUserName ?? inspection.LastUpdateBy;
            }
            return await inspectionSqlLiteRepository.MountTireAsync(reading, inspection);
        }

        public async Task<List<TrackedTire>> GetTrackedTiresInVehicle(int individualVehicleId)
        {
            return await inspectionSqlLiteRepository.GetTrackedTiresInVehicle(individualVehicleId);
        }

        public async Task<Result> SaveTrackedTiresInspectionAsync(OdometerReading reading, TrackedTireInspection trackedTireInspection, bool isTireMove = false)
        {
            return await inspectionSqlLiteRepository.SaveTrackedTiresInspectionAsync(reading, trackedTireInspection, CurrentUserName, isTireMove);
        }

        public async Task<TrackedTireInspection> GetTrackedTireInspectionsByIdAsync(int trackedTireInspectionId)
        {
            return await inspectionSqlLiteRepository.GetTrackedTireInspectionsByIdAsync(trackedTireInspectionId);
        }

        /// <summary>
        /// The active inspection at the position, with the tyre mounted there (the inspection
        /// screen shows and updates it).
        /// </summary>
        public async Task<TrackedTireInspection> GetTrackedTireInspectionByMountingPositionAsync(int vehicleId, string mountingPositionCode)
        {
            var inspection = await inspectionSqlLiteRepository.GetTrackedTireInspectionByMountingPositionAsync(vehicleId, mountingPositionCode);
            inspection.TrackedTire = await trackedTireSqlLiteRepository.GetTrackedTireByIdAsync(inspection.TrackedTireId);
            return inspection;
        }

        public async Task<Result> UpdateInspectionAsync(TrackedTireInspection inspection)
        {
            return await inspectionSqlLiteRepository.UpdateInspectionAsync(inspection);
        }

        public async Task<bool> SaveOdometerReading(OdometerReading reading)
        {
            return await inspectionSqlLiteRepository.SaveOdometerReading(reading);
        }

        public async Task<OdometerReading> GetOdometerReadingwithMinimumId()
        {
            return await inspectionSqlLiteRepository.GetOdometerReadingWithMinimumId();
        }

        public async Task<IEnumerable<TrackedTireInspectionPhoto>> GetCurrentTrackedTireInspectionPhotos(string mountGuid)
        {
            return await inspectionSqlLiteRepository.GetCurrentTrackedTireInspectionPhotos(mountGuid);
        }

        /// <summary>
        /// Records one movement of a tyre by the current user, with no fitment history or link.
        /// </summary>
        public async Task<bool> CreateAndSaveTrackedTireMovementHistoryAsync(int trackedTireId, TrackedTireMovementActivityStatus activity, DateTime? movementDateTime, int? trackedTireInspectionId)
        {
            return await inspectionSqlLiteRepository.CreateAndSaveTrackedTireMovementHistoryAsync(trackedTireId, activity, movementDateTime, trackedTireInspectionId, null, null, CurrentUserName);
        }

        public async Task InsertAllTrackedTireMovementHistory(List<TrackedTireMovementHistory> trackedTireMovementHistory)
        {
            await inspectionSqlLiteRepository.InsertAllTrackedTireMovementHistory(trackedTireMovementHistory);
        }

        public async Task<List<TrackedTireMovementHistory>> GetTrackedTireMovementHistoryIsUpdated()
        {
            return await inspectionSqlLiteRepository.GetTrackedTireMovementHistoryIsUpdated();
        }

        public async Task<List<TrackedTireMovementHistory>> GetLocalUpdatedTrackedTireMovementHistory()
        {
            return await inspectionSqlLiteRepository.GetLocalUpdatedTrackedTireMovementHistory();
        }

        public async Task<bool> SaveTrackedTireMovementHistoryLocallyAsync(TrackedTireMovementHistory trackedTireMovementHistory)
        {
            return await inspectionSqlLiteRepository.SaveTrackedTireMovementHistoryLocallyAsync(trackedTireMovementHistory);
        }

        public async Task InsertAllTrackedTireRimInspectionMapping(List<TrackedTireRimInspectionMapping> trackedTireRimInspectionMapping)
        {
            await inspectionSqlLiteRepository.InsertAllTrackedTireRimInspectionMapping(trackedTireRimInspectionMapping);
        }

        public async Task<List<TrackedTireRimInspectionMapping>> GetTrackedTireRimInspectionMappingIsUpdated()
        {
            return await inspectionSqlLiteRepository.GetTrackedTireRimInspectionMappingIsUpdated();
        }

        public async Task<List<TrackedTireRimInspectionMapping>> GetLocalUpdatedTrackedTireRimInspectionMapping()
        {
            return await inspectionSqlLiteRepository.GetLocalUpdatedTrackedTireRimInspectionMapping();
        }

        public async Task<bool> SaveTrackedTireRimInspectionMappingLocallyAsync(TrackedTireRimInspectionMapping trackedTireRimInspectionMapping)
        {
            return await inspectionSqlLiteRepository.SaveTrackedTireRimInspectionMappingLocallyAsync(trackedTireRimInspectionMapping);
        }
    }
}
