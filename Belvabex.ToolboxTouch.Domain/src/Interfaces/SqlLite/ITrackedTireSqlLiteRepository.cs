/*
 * Declares local storage for tracked tires and their dependent records: inspections with their
 * photos and suggested services, retread and fitment histories, other costs, odometer readings,
 * movement history and rim inspection mappings. It also covers vehicle lookups and download-log
 * queries. Several record kinds repeat one pattern: an InsertAll method taking a list, a
 * parameterless method returning the updated records as a list, a Save...LocallyAsync method
 * returning bool, and a getter by int id. The GetNextNew...IdAsync members hand out int ids, and
 * the ReplaceNewWithActual... members take a newly inserted id followed by an actual id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface ITrackedTireSqlLiteRepository
    {
        /// <summary>
        /// Works on a single tire and returns bool, while InsertAllTrackedTire below takes a whole
        /// list and returns a plain Task.
        /// </summary>
        Task<bool> InsertOrUpdateTrackedTire(TrackedTire trackedTire);

        Task InsertAllTrackedTire(List<TrackedTire> trackedTires);

        Task<List<TrackedTire>> GetLocallyUpdatedTrackedTire();

        /// <summary>
        /// Inspections have both a list-based InsertOrUpdate and an InsertAll, but unlike retread,
        /// fitment, other cost and odometer records they have no single-record Save...LocallyAsync
        /// returning bool.
        /// </summary>
        Task InsertOrUpdateTrackedTireInspection(List<TrackedTireInspection> trackedTireInspections);

        Task InsertAllTrackedTireInspection(List<TrackedTireInspection> trackedTireInspections);

        Task UpdateLastDownloadTrackedTireInspectionByVehicleId(int vehicleId);

        Task InsertAllTrackedTireRetreadHistory(List<TrackedTireRetreadHistory> trackedTireRetreadHistorys);

        Task<List<TrackedTireRetreadHistory>> GetLocalUpdatedTrackedTireRetreadHistory();

        Task<bool> SaveTrackedTireRetreadHistoryLocallyAsync(TrackedTireRetreadHistory trackedTireRetreadHistory);

        Task InsertAllTrackedTireFitmentHistory(List<TrackedTireFitmentHistory> trackedTireFitmentHistory);

        Task<List<TrackedTireFitmentHistory>> GetLocalUpdatedTrackedTireFitmentHistory();

        Task<bool> SaveTrackedTireFitmentHistoryLocallyAsync(TrackedTireFitmentHistory trackedTireFitmentHistory);

        Task InsertAllTrackedTireOtherCost(List<TrackedTireOtherCost> trackedTireOtherCosts);

        Task<List<TrackedTireOtherCost>> GetLocalUpdatedTrackedTireOthetCost();

        Task<bool> SaveTrackedTireOtherCostLocallyAsync(TrackedTireOtherCost trackedTireOtherCost);

        Task InsertAllOdometerReading(List<OdometerReading> odometerReadings);

        Task InsertAllNoDeleteOdometerReading(List<OdometerReading> odometerReadings);

        Task<List<OdometerReading>> GetLocalUpdatedOdometerReading();

        Task<bool> SaveOdoMeterReadingLocallyAsync(OdometerReading odometerReading);

        /// <summary>
        /// IsTireNumberExistLocally only answers yes or no. GetDeletedTireNumberExistLocally takes
        /// the same fleet id and tire number pair but returns the TrackedTire itself.
        /// </summary>
        Task<bool> IsTireNumberExistLocally(int fleetId, string tireNumber);

        Task<TrackedTire> GetDeletedTireNumberExistLocally(int fleetId, string tireNumber);

        Task<TrackedTire> GetTrackedTireByIdAsync(int trackedTireId);

        /// <summary>
        /// Takes the same int id as GetTrackedTireByIdAsync. The two differ only in whether deleted
        /// tires are included in the lookup.
        /// </summary>
        Task<TrackedTire> GetTrackedTireIncludingDeletedByIdAsync(int trackedTireId);

        Task<TrackedTire> GetTrackedTireByNumberAsync(string trackedTireNumber);

        Task<OdometerReading> GetOdometerReadingByIdAsync(int odometerReadingId);

        Task<List<OdometerReading>> GetOdometerReadingsByVehicleId(int vehicleId);

        Task<TrackedTireRetreadHistory> GetTrackedTireRetreadHistoryByIdAsync(int trackedTireRetreadHistoryId);

        Task<TrackedTireFitmentHistory> GetTrackedTireFitmentHistoryByIdAsync(int trackedTireFitmentHistoryId);

        Task<List<TrackedTireRetreadHistory>> GetTrackedTireRetreadHistoriesByTrackedTireIdAsync(int trackedTireId);

        Task<TrackedTireInspection> GetTrackedTireInspectionByIdAsync(int trackedTireInspectionId);

        Task<TrackedTireOtherCost> GetTrackedTireOtherCostByIdAsync(int trackedTireOtherCostId);

        /// <summary>
        /// Only the fitment-history view query takes a languageCode. The retread and other-cost
        /// view queries take just the tracked tire id.
        /// </summary>
        Task<List<TrackedTireFitmentHistoryView>> GetFitmentHistoryViewsByTrackedTireIdAsync(int trackedTireId, string languageCode);

        Task<List<TrackedTireRetreadHistoryView>> GetRetreadHistoryViewsByTrackedTireIdAsync(int trackedTireId);

        Task<List<TrackedTireOtherCostView>> GetOtherCostViewsByTrackedTireIdAsync(int trackedTireId);

        /// <summary>
        /// Both id generators take no argument and return a plain int.
        /// </summary>
        Task<int> GetNextNewTrackedTireIdAsync();

        Task<int> GetNextNewTrackedTireRetreadHistoryIdAsync();

        Task<List<TrackedTireView>> GetTrackedTireViewsWithoutUnknownTiresByFleetIdAsync(int fleetId);

        Task<TrackedTireView> GetRetreadViewByTrackedTireIdAsync(int trackedTireId);

        Task<List<TrackedTire>> GetKnownTrackedTiresByFleetId(int fleetId);

        Task<TrackedTireInspection> GetTrackedTireInspectionByTrackedTireId(int trackedTireId);

        Task<int> DeleteTrackedTireRetreadHistoryLocallyAsync(int trackedTireRetreadHistoryId);

        Task<int> DeleteTrackedTireFitmentHistoryLocallyAsync(int trackedTireFitmentHistoryId);

        Task<int> DeleteTrackedTireOtherCostLocallyAsync(int trackedTireOtherCostId);

        Task<int> DeleteTrackedTireInspectionLocallyAsync(int trackedTireInspectionId);

        Task<List<Vehicle>> GetVehicleByUpdatedTrackedTire();

        Task<List<TrackedTire>> GetTrackedTireBasedOnVehicleId(int vehicleId);

        Task<bool> IsSyncUpRequiredAsync();

        /// <summary>
        /// Both arguments are ints, so swapping them still compiles but reverses the replacement.
        /// The newly inserted id comes first and the actual id second, and the same order holds for
        /// the odometer reading variant below.
        /// </summary>
        Task ReplaceNewWithActualTrackedTireAsync(int newlyInsertedTrackedTireId, int actualTrackedTireId);

        Task ReplaceNewWithActualOdometerReadingId(int newlyInsertedOdometerReadingId, int actualOdometerReadingId);

        Task UpdateCorrespondingTrackedTireIdTrackedTireInsertFailed(int trackedTireId);

        Task<bool> SaveTrackedTireLocallyAsync(TrackedTire trackedTire);

        /// <summary>
        /// Returns an int, while ForceToDeleteTrackedTireLocallyAsync below takes the same kind of
        /// id but returns bool.
        /// </summary>
        Task<int> DeleteTrackedTireAsync(int trackedTireId);

        Task<int> DeleteOdoMeterReadingLocallyAsync(int odometerReadingId);

        Task<bool> ForceToDeleteTrackedTireLocallyAsync(int trackedTireId);

        Task<Vehicle> GetVehicleById(int vehicleId);

        /// <summary>
        /// The fleet-keyed lookup returns a nullable DateTime, so null is a possible result. The
        /// vehicle-keyed lookup below returns the value as a string instead.
        /// </summary>
        Task<DateTime?> GetLastDownloadDateTimeByUsingFleetId(int fleetId);

        Task<string> GetLastDownloadDateTimeByUsingVehicleId(int vehicleId);

        /// <summary>
        /// Takes only a fleet id and returns a plain Task, so the caller gets no result value back.
        /// </summary>
        Task DownSyncLogicByFleet(int fleetId);

        Task InsertOrUpdateOdometerReading(OdometerReading odometerReading);

        Task<bool> IsTrackedTireHasUpdatedTransaction(int trackedTireId);

        Task<List<TrackedTireFitmentHistory>> GetTrackedTireFitmentHistoryByIndividualVehicleId(int individualVehicleId);

        Task<List<TrackedTireInspection>> GetTrackedTireInspectionByIndividualVehicleId(int individualVehicleId);

        /// <summary>
        /// Each IsUpdated getter takes no arguments and returns a list for one record kind. The two
        /// WithIsUpdateByTrackedTire getters narrow inspections and fitment histories to one
        /// tracked tire id.
        /// </summary>
        Task<List<TrackedTire>> GetTrackedTireIsUpdated();

        Task<List<OdometerReading>> GetOdometerReadingIsUpdated();

        Task<List<TrackedTireInspection>> GetTrackedTireInspectionIsUpdated();

        Task<List<TrackedTireRetreadHistory>> GetTrackedTireRetreadHistoryIsUpdated();

        Task<List<TrackedTireOtherCost>> GetTrackedTireOtherCostIsUpdated();

        Task<List<TrackedTireFitmentHistory>> GetTrackedTireFitmentHistoryIsUpdated();

        Task<List<TrackedTireInspection>> GetTrackedTireInspectionWithIsUpdateByTrackedTire(int trackedTireId);

        Task<List<TrackedTireFitmentHistory>> GetTrackedTireFitmentHistoryWithIsUpdateByTrackedTire(int trackedTireId);

        /// <summary>
        /// Takes no arguments, so it cannot be limited to a single fleet or vehicle.
        /// </summary>
        Task DeleteTrackerLocalRecords();

        Task<List<DownSyncLog>> GetLastDownloadDateTimeForTracker();

        Task InsertAllTrackedTireInspectionPhotos(List<TrackedTireInspectionPhoto> trackedTireInspectionPhoto);

        /// <summary>
        /// Photos and suggested services each have a list-based InsertAll and a list-based
        /// InsertOrUpdate, both returning a plain Task.
        /// </summary>
        Task InsertOrUpdateTrackedTireInspectionPhotos(List<TrackedTireInspectionPhoto> trackedTireInspectionPhoto);

        Task InsertAllTrackedTireInspectionSuggestedServices(List<TrackedTireInspectionSuggestedService> trackedTireInspectionSuggestedServices);

        Task InsertOrUpdateTrackedTireInspectionSuggestedServices(List<TrackedTireInspectionSuggestedService> trackedTireInspectionSuggestedServices);

        Task<List<TrackedTireInspectionPhoto>> GetTrackedTireInspectionPhotosIsUpdated();

        Task<List<TrackedTireInspectionSuggestedService>> GetTrackedTireInspectionSuggestedServicesIsUpdated();

        Task<TrackedTireInspectionPhoto> GetTrackedTireInspectionPhotoAsync(int id);

        Task<bool> DeleteTrackedTireInspectionPhotoAsync(int id);

        /// <summary>
        /// Single-photo insert returning bool, unlike the list-based photo methods above.
        /// </summary>
        Task<bool> InsertTrackedTireInspectionPhotoAsync(TrackedTireInspectionPhoto inspectionPhoto);
        /// <summary>
        /// Movement history and rim inspection mappings each have only this single-record
        /// InsertOrUpdate returning a plain Task, with no list form, getter or delete.
        /// </summary>
        Task InsertOrUpdateTrackedTireMovementHistory(TrackedTireMovementHistory trackedTireMovementHistory);
        Task InsertOrUpdateTrackedTireRimInspectionMapping(TrackedTireRimInspectionMapping trackedTireRimInspectionMapping);
    }
}
