/*
 * Declares the tracked-tire contract, which also takes on every member of ISyncRequiredService.
 * Its members cover downloads and refreshes, single and batch saves, lookups by id, tire number,
 * fleet id or tracked tire id, forced deletes, and up-sync steps. Every member returns a Task, so
 * callers await each one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;
using System;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface ITrackedTireService : ISyncRequiredService
    {
        Task RefreshDownloadedTrackedTireModelAsync();
        Task DownloadAllOdometerReadingAsync(int fleetId);
        /// <summary>
        /// Unlike the single-tire save below, which yields only a bool, the batch save also takes a
        /// fleet id and returns an int-to-string dictionary, so its outcome comes back per key
        /// rather than as one flag; the retread history batch save below follows the same pattern.
        /// </summary>
        Task<Dictionary<int, string>> SaveTrackedTiresAsync(int fleetId, List<TrackedTire> trackedTires);
        Task<bool> SaveTrackedTireAsync(TrackedTire trackedTire);
        Task<bool> SaveTrackedTireRetreadHistoryAsync(TrackedTireRetreadHistory trackedTireRetreadHistory);
        Task<Dictionary<int, string>> SaveTrackedTireRetreadHistoriesAsync(List<TrackedTireRetreadHistory> trackedTireRetreadHistories);
        /// <summary>
        /// New-id members exist separately for tracked tires and for retread histories, so each
        /// kind of record gets its id from its own call.
        /// </summary>
        Task<int> GetNextNewTrackedTireIdAsync();
        Task<int> GetNextNewTrackedTireRetreadHistoryIdAsync();
        Task<List<TrackedTireView>> GetTrackedTireViewsWithoutUnknownTiresByFleetIdAsync(int fleetId);
        Task<TrackedTire> GetTrackedTireByIdAsync(int trackedTireId);
        /// <summary>
        /// Shares its signature with GetTrackedTireByIdAsync above, so a caller picks between the
        /// two variants by name alone.
        /// </summary>
        Task<TrackedTire> GetTrackedTireIncludingDeletedByIdAsync(int trackedTireId);
        Task<TrackedTire> GetTrackedTireByTireNumberAsync(string trackedTireNumber);
        Task<TrackedTireRetreadHistory> GetTrackedTireRetreadHistoryByIdAsync(int trackedTireRetreadHistoryId);
        Task<List<TrackedTireRetreadHistory>> GetTrackedTireRetreadHistoriesByTrackedTireIdAsync(int trackedTireId);
        Task<TrackedTireFitmentHistory> GetTrackedTireFitmentHistoryByIdAsync(int trackedTireFitmentHistoryId);
        Task<TrackedTireOtherCost> GetTrackedTireOtherCostByIdAsync(int trackedTireOtherCostId);
        Task<TrackedTireInspection> GetTrackedTireInspectionByIdAsync(int trackedTireInspectionId);
        Task<List<TrackedTire>> GetKnownTrackedTiresByFleetId(int fleetId);
        Task<OdometerReading> GetOdometerReadingByIdAsync(int odometerReadingId);
        /// <summary>
        /// The result is a nullable double, so a caller has to handle null as well as a number.
        /// </summary>
        Task<double?> GetMinRTDByTrackedTireIdAsync(int trackedTireId);
        Task<List<TrackedTireFitmentHistoryView>> GetFitmentHistoryViewsByTrackedTireIdAsync(int trackedTireId);
        Task<List<TrackedTireRetreadHistoryView>> GetRetreadHistoryViewsByTrackedTireIdAsync(int trackedTireId);
        Task<List<TrackedTireOtherCostView>> GetOtherCostViewsByTrackedTireIdAsync(int trackedTireId);
        /// <summary>
        /// Force-delete members come in Locally and Online forms for tracked tires and odometer
        /// readings, but only a Locally form for inspections; each returns a bool for the caller to
        /// check.
        /// </summary>
        Task<bool> ForceToDeleteTrackedTireLocallyAsync(int trackedTireId);
        Task<bool> ForceToDeleteTrackedTireOnlineAsync(int trackedTireId);
        Task<bool> ForceToDeleteTrackedTireInspectionLocallyAsync(int trackedTireInspectionId);
        Task<bool> ForceToDeleteOdoMeterReadingLocallyAsync(int Id);
		Task<bool> ForceToDeleteOdoMeterReadingOnlineAsync(int Id);
        Task<Vehicle> GetVehicleById(int vehicleId);
        Task RefreshTrackedTireModelAsync(int fleetId);
        Task<DateTime?> GetLastDownloadDateTimeByUsingFleetId(int fleetId);
        Task<TrackedTireInspection> GetTrackedTireInspectionByTrackedTireId(int trackedTireId);

        /// <summary>
        /// The up-sync members take different model types: SetUpdateTrackerData an UpSyncModel,
        /// DoProcessUpSyncResponse a TrackerSyncResponseModel and ProcessUpSyncFailed a
        /// TrackerSyncModel. The two photo uploads take an int id and a file name or path string
        /// and return a bool.
        /// </summary>
        Task SetUpdateTrackerData(UpSyncModel upSyncModel);
        Task DoProcessUpSyncResponse(TrackerSyncResponseModel trackerSyncResponseModel);
        Task<bool> UploadTrackedTirePhotoAsync(int trackeTireId, string photoFileName);
        Task<bool> UploadTrackedTireInspectionPhotoAsync(int inspectionPhotoId, string path);
        Task ProcessUpSyncFailed(TrackerSyncModel trackerSyncModel);
    }
}
