using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    /// <summary>
    /// Contract for the local inspection store; tyre mounting, inspections, odometer readings and
    /// movement history are written here first and kept on the device until upload.
    /// </summary>
    public interface IInspectionSqlLiteRepository
    {
        /// <summary>
        /// Validation for Odometer Reading if it passes the conditions
        /// </summary>
        /// <param name="odometerReading">Odometer Easding Object</param>
        /// <returns></returns>
        Task<OdometerReadingSaveStatus> IsOdometerReadingDeltaValidForUpdateAsync(OdometerReading odometerReading);
        /// <summary>
        /// Validation for Odometer Reading if it passes the conditions
        /// </summary>
        /// <param name="odometerReading">Odometer Easding Object</param>
        /// <returns></returns>
        Task<OdometerReadingSaveStatus> IsOdometerReadingValueValidForUpdateAsync(OdometerReading odometerReading);

        /// <summary>
        /// Get Tracked Tire Inspection Data By IndividualVehicleId
        /// </summary>
        /// <param name="individualVehicleId">Unique Identificaiton of Vehilce</param>
        Task<List<TrackedTireInspection>> GetTrackedTireInspectionsByIndividualVehicleIdAsync(int individualVehicleId);

        /// <summary>
        /// Get Tracked Tire Inspection Data By IndividualVehicleId and MountingPositionCode
        /// </summary>
        /// <param name="vehicleId">Unique Identificaiton of Vehilce</param>
        /// <param name="mountingPositionCode">Unique Identificaiton of Mouting position short code</param>
        Task<TrackedTireInspection> GetTrackedTireInspectionByMountingPositionAsync(int vehicleId, string mountingPositionCode);

        /// <summary>
        /// Get the records of the mounted tires in a vehicle.
        /// </summary>
        /// <param name="individualVehicleId">The id of the vehicle.</param>
        /// <returns>A list of tracked tire records.</returns>
        Task<List<TrackedTire>> GetTrackedTiresInVehicle(int individualVehicleId);

        /// <summary>
        /// Get the tracked tire inspection with the specified ids
        /// Including all its navigation properties. 
        /// </summary>
        /// <param name="trackedTireInspectionId">the id of the tracked tire inspection to fetch</param>
        Task<TrackedTireInspection> GetTrackedTireInspectionsByIdAsync(int trackedTireInspectionId);

        /// <summary>
        /// Update a tracked tire inspection info
        /// </summary>
        /// <param name="inspection">The tracked tire inspection info to update.</param>
        Task<Result> UpdateInspectionAsync(TrackedTireInspection inspection);

        /// <summary>
        /// save the odometer reading in the database - only kept locally for inspection purpose.
        /// </summary>
        /// <param name="reading">The odometer reading information</param>
        /// <returns>True if save successfully, false if otherwise.</returns>
        Task<bool> SaveOdometerReading(OdometerReading reading);

        /// <summary>
        /// Gets the odometer reading that has the minimum id from the table of odometer readings for inspections
        /// </summary>
        /// <returns>The odometer reading with the minimum id</returns>
        Task<OdometerReading> GetOdometerReadingWithMinimumId();

        /// <summary>
        /// Stores all the relevant info in the TrackedTireFitmentHistory locally
        /// </summary>
        /// <remarks>
        /// Marks that the TSId are the same as the value of Id
        /// </remarks>
        /// <param name="trackedTireFitmentHistory">The info to store in the fitment history</param>
        /// <returns>True if storing succeeded, false otherwise.</returns>
        Task<bool> UploadTrackedTireFitmentHistoryAsync(TrackedTireFitmentHistory trackedTireFitmentHistory);

        /// <summary>
        /// Mount tire - save inspection info locally that eventually would be uploaded to
        /// The server.
        /// </summary>
        /// <param name="reading">The Odometer readings to save, locally</param>
        /// <param name="inspection">The inspection info - containing photos also</param>
        /// <returns>
        /// Async callback - true if mount/save operation succeeded.
        /// </returns>
        Task<Result> MountTireAsync(OdometerReading reading, TrackedTireInspection inspection);

        /// <summary>
        /// Store information showing the inspection of the mounted tire locally.
        /// </summary>
        /// <param name="reading">The odometer reading</param>
        /// <param name="trackedTireInspections">The inspection info</param>
        /// <param name="isTireMove">isTireMove</param>
        /// <param name="currentUserName">The current user name.</param>
        /// <returns></returns>
        Task<Result> SaveTrackedTiresInspectionAsync(OdometerReading reading, TrackedTireInspection trackedTireInspections, string currentUserName, bool isTireMove = false);


        /// <summary>
        /// Takes an inspection that already exists, demounts its tyre and marks that inspection as
        /// deleted, so the position can take a new mount without two live inspections.
        /// </summary>
        Task DemountTireAndSetInspectionDelete(TrackedTireInspection existInspection);

        /// <summary>
        /// <sumary>Get Current TrackedTireInspectionPhotos by guid.</sumary>
        /// </summary>
        /// <param name="mountGuid">Mount GUID</param>
        /// <returns>TrackedTireInspectionPhotos</returns>
        Task<IEnumerable<TrackedTireInspectionPhoto>> GetCurrentTrackedTireInspectionPhotos(string mountGuid);

        /// <summary>
        /// Update TrackedTireInspectionPhoto
        /// </summary>
        /// <param name="inspectionPhotos"></param>
        /// <returns></returns>
        Task UpdateTrackedTireInspectionPhotoAsync(IEnumerable<TrackedTireInspectionPhoto> inspectionPhotos);
        


        /// <summary>
        /// Builds one movement history row for a tyre and saves it locally; the inspection id,
        /// fitment history id, link id and movement time are all nullable, because not every
        /// activity has an inspection or fitment behind it.
        /// </summary>
        Task<bool> CreateAndSaveTrackedTireMovementHistoryAsync(int trackedTireId, Enums.TrackedTireMovementActivityStatus activity, DateTime? movementDateTime, int? trackedTireInspectionId, int? trackedTireFitmentHistoryId, Guid? linkId, string userName);
        /// <summary>
        /// Links a tyre mount, identified by its mount GUID, to an inspection or a fitment history
        /// entry; either id may be null when the rim record comes from only one of the two.
        /// </summary>
        Task<bool> CreateAndSaveTrackedTireRimInspectionMappingAsync(int? trackedTireInspectionId, int? trackedTireFitmentHistoryId, string trackedTireMountGUID, string userName);
        /// <summary>
        /// Returns the movement history rows flagged as updated, which is how pending changes are
        /// told apart from rows already synced.
        /// </summary>
        Task<List<TrackedTireMovementHistory>> GetTrackedTireMovementHistoryIsUpdated();

        /// <summary>
        /// Returns the rim inspection mappings flagged as updated, for the same pending-sync use as
        /// the movement history query.
        /// </summary>
        Task<List<TrackedTireRimInspectionMapping>> GetTrackedTireRimInspectionMappingIsUpdated();

        /// <summary>
        /// Bulk insert of movement history, used when many rows arrive together rather than one at
        /// a time.
        /// </summary>
        Task InsertAllTrackedTireMovementHistory(List<TrackedTireMovementHistory> trackedTireMovementHistory);

        /// <summary>
        /// Returns the movement history rows that were changed on this device and still wait for
        /// upload.
        /// </summary>
        Task<List<TrackedTireMovementHistory>> GetLocalUpdatedTrackedTireMovementHistory();
        /// <summary>
        /// Saves one movement history row that was built outside this repository; the result is
        /// false when the save fails.
        /// </summary>
        Task<bool> SaveTrackedTireMovementHistoryLocallyAsync(TrackedTireMovementHistory trackedTireMovementHistory);
        /// <summary>
        /// Bulk insert of rim inspection mappings, the counterpart of the movement history bulk
        /// insert.
        /// </summary>
        Task InsertAllTrackedTireRimInspectionMapping(List<TrackedTireRimInspectionMapping> trackedTireRimInspectionMapping);
        /// <summary>
        /// Returns the rim inspection mappings that were changed on this device and still wait for
        /// upload.
        /// </summary>
        Task<List<TrackedTireRimInspectionMapping>> GetLocalUpdatedTrackedTireRimInspectionMapping();
        /// <summary>
        /// Saves one rim inspection mapping built by the caller; the result is false when the save
        /// fails.
        /// </summary>
        Task<bool> SaveTrackedTireRimInspectionMappingLocallyAsync(TrackedTireRimInspectionMapping trackedTireRimInspectionMapping);
    }
}
