/*
 * Declares the asynchronous contract for odometer readings, tracked-tire inspections, tire
 * mounting, inspection photos, and locally stored tire movement history and rim inspection
 * mappings; every member returns a Task. Mounting and inspection saves take an OdometerReading
 * together with a TrackedTireInspection, so the reading and the inspection are passed as a pair.
 * The movement-history and rim-mapping groups have the same shape: a bulk insert of a list, two
 * list queries and a single local save returning bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IInspectionService
    {
        /// <summary>
        /// Returns an OdometerReadingSaveStatus instead of a bool, so callers receive a status
        /// value rather than a plain yes or no.
        /// </summary>
        Task<OdometerReadingSaveStatus> IsOdometerReadingValueValidForUpdateAsync(OdometerReading odometerReading);
        Task<List<TrackedTireInspection>> GetTrackedTireInspectionsByIndividualVehicleIdAsync(int individualVehicleId);
        Task<Result> MountTireAsync(OdometerReading reading, TrackedTireInspection inspection);
        Task<List<TrackedTire>> GetTrackedTiresInVehicle(int individualVehicleId);
        /// <summary>
        /// isTireMove is optional and is false when the caller omits it.
        /// </summary>
        Task<Result> SaveTrackedTiresInspectionAsync(OdometerReading reading, TrackedTireInspection trackedTireInspection, bool isTireMove = false);
        Task<TrackedTireInspection> GetTrackedTireInspectionsByIdAsync(int trackedTireInspectionId);
        Task<TrackedTireInspection> GetTrackedTireInspectionByMountingPositionAsync(int vehicleId, string mountingPositionCode);
        Task<Result> UpdateInspectionAsync(TrackedTireInspection inspection);
        Task<bool> SaveOdometerReading(OdometerReading reading);
        Task<OdometerReading> GetOdometerReadingwithMinimumId();
        Task<IEnumerable<TrackedTireInspectionPhoto>> GetCurrentTrackedTireInspectionPhotos(string mountGuid);
        /// <summary>
        /// movementDateTime and trackedTireInspectionId are nullable, so callers may pass null for
        /// either one; the bool result reports the outcome.
        /// </summary>
        Task<bool> CreateAndSaveTrackedTireMovementHistoryAsync(int trackedTireId, TrackedTireMovementActivityStatus activity, DateTime? movementDateTime, int? trackedTireInspectionId);
        Task InsertAllTrackedTireMovementHistory(List<TrackedTireMovementHistory> trackedTireMovementHistory);
        Task<List<TrackedTireMovementHistory>> GetTrackedTireMovementHistoryIsUpdated();
        Task<List<TrackedTireMovementHistory>> GetLocalUpdatedTrackedTireMovementHistory();
        Task<bool> SaveTrackedTireMovementHistoryLocallyAsync(TrackedTireMovementHistory trackedTireMovementHistory);
        Task InsertAllTrackedTireRimInspectionMapping(List<TrackedTireRimInspectionMapping> trackedTireRimInspectionMapping);
        Task<List<TrackedTireRimInspectionMapping>> GetTrackedTireRimInspectionMappingIsUpdated();
        Task<List<TrackedTireRimInspectionMapping>> GetLocalUpdatedTrackedTireRimInspectionMapping();
        Task<bool> SaveTrackedTireRimInspectionMappingLocallyAsync(TrackedTireRimInspectionMapping trackedTireRimInspectionMapping);
    }
}
