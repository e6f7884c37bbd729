/*
 * Declares local storage for untracked inspections, arranged as inspection groups holding
 * inspections, inspections holding details, and details holding suggested services. It also covers
 * per-vehicle inspection info and performance tracking tires. GetNextNew...IdAsync members supply
 * int ids at each of those four levels. Group reads return IReadOnlyCollection<T>, and
 * GetDepotVehiclesLatestInspection returns an IEnumerable of tuples.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IUntrackedInspectionSqlLiteRepository
    {
        /// <summary>
        /// Takes the whole group object, as DeleteUntrackedInspection and
        /// DeleteUntrackedInspectionDetail below take entities. DeleteUntrackedInspectionDetails
        /// and DeleteUntrackedInspectionInfo take int ids instead.
        /// </summary>
        Task DeleteUntrackedVehicleInspectionGroup(
            UntrackedVehicleInspectionGroup inspectionGroup);
        Task<int> GetNextNewInspectionGroupIdAsync();
        Task<int> GetNextNewInspectionIdAsync();

        Task<int> GetNextNewInspectionDetailIdAsync();

        Task<int> GetNextNewInspectionDetailSuggestedServiceIdAsync();

        Task<bool> SaveInspectionAsync(UntrackedInspection untrackedInspection);

        /// <summary>
        /// Takes a list of vehicle ids but one inspection date, so a single call covers many
        /// vehicles on that date.
        /// </summary>
        Task<List<UntrackedInspection>> GetUntrackedInspectionByVehicleIdAndInspectionDate(List<int> vehicleId,DateTime inspectionDate);

        Task<List<UntrackedInspectionDetail>> GetUntrackedInspectionDetails(int untrackedInspectionId);

        /// <summary>
        /// Returns a nullable double, so callers must handle a null result.
        /// </summary>
        Task<double?> GetPressureByIndividualVehcleIdAndMountinPositionAsync(int individualVehicleId, string mountingPositionDescription);

        Task<List<UntrackedInspection>> GetNewInspectionsByIndividualVehicleId(int individualVehicleId);

        Task<List<UntrackedInspection>> GetPreviousInspectionsByIndividualVehicleId(int individualVehicleId);

        Task<UntrackedInspection> GetInspectionAsync(int inspectionId);

        Task<UntrackedInspectionInfo> GetInspectionInfoByVehicleIdandMPAsync(int vehicleId, string mountingPosCode);

        Task InsertUntrackedInspectionInfos(List<UntrackedInspectionInfo> untrackedInspectionInfos);

        /// <summary>
        /// Takes the same list as InsertUntrackedInspectionInfos and adds an int fleet id.
        /// </summary>
        Task InsertUntrackedInspectionInfosByFleetId(List<UntrackedInspectionInfo> untrackedInspectionInfos, int FleetId);

        Task<List<UntrackedInspection>> GetInstaUntrackedInspectionsByVehicleId(int vehicleId);

        Task<List<UntrackedInspection>> GetYardCheckUntrackedInspectionsByVehicleId(int vehicleId);

        Task<List<UntrackedInspection>> GetDepotInspectionAsync(int depotId);

        Task<List<UntrackedInspection>> GetDepotInspectionByDateAsync(int depotId, DateTime selectedDate);

        Task<List<UntrackedInspectionDetail>> GetAllInspectionDetails();

        Task<List<UntrackedInspectionDetailSuggestedServices>> GetUntrackedInspectionSuggestionServiceByUntrackedInspectionDetailId(int untrackedInspectionDetailId);

        Task<Vehicle> GetVehicle(int untrackedInspectionId);

        Task<UntrackedInspection> GetUntrackedInspectionById(int untrackedInspectionId);

        Task<bool> IsSyncUpRequiredAsync();

        Task<List<UntrackedInspection>> GetUntrackedInspectionByIsUpdated();

        /// <summary>
        /// Takes lastDownload as a string alongside the list of suggested services.
        /// </summary>
        Task InsertOrUpdateUntrackedInspectionDetailSuggestionServices(List<UntrackedInspectionDetailSuggestedServices> suggestionServices, string lastDownload);

        Task<UntrackedInspectionDetail> GetUntrackedInspectionDetailById(int untrackedInspectionDetailId);

        Task DeleteUntrackedInspectionDetail(UntrackedInspectionDetail untrackedInspectionDetail);

        Task DeleteUntrackedInspectionDetailsSuggestionService(UntrackedInspectionDetailSuggestedServices untrackedInspectionDetailSuggestedServices);

        Task DeleteUntrackedInspection(UntrackedInspection untrackedInspection);

        Task InsertUpdateInspectionAndDetails(List<UntrackedInspection> untrackedInspections);

        /// <summary>
        /// Returns the group object rather than a bool, unlike SaveInspectionAsync above.
        /// </summary>
        Task<UntrackedVehicleInspectionGroup> SaveUntrackedVehicleInspectionGroupAsync(UntrackedVehicleInspectionGroup untrackedVehicleInspectionGroup);

        Task<IReadOnlyCollection<UntrackedInspection>> GetInspectionsByGroup(
            UntrackedVehicleInspectionGroup inspectionGroup);

        Task<IReadOnlyCollection<UntrackedVehicleInspectionGroup>> GetInspectionGroups(int depotId);

        Task<IReadOnlyCollection<UntrackedVehicleInspectionGroup>> GetNewOrUpdatedInspectionGroups();

        /// <summary>
        /// Needs both a vehicle id and an inspection group id to pick out one inspection.
        /// </summary>
        Task<UntrackedInspection> GetVehicleInspectionByGroup(int vehicleId, int inspectionGroupId);

        Task UpdateVehiclelastInspectionDate(UntrackedInspection untrackedInspection);

        Task<UntrackedInspection> GetLastInspectionForInspectionGroup(int inspectionGroupId);

        Task<UntrackedVehicleInspectionGroup> GetInspectionGroupById(int untrackedInspectionGroupId);

        Task DeleteUntrackedInspectionDetails(int inspectionId);

        Task DeleteUntrackedInspectionInfo(int vehicleId);

        /// <summary>
        /// Looks up by individual vehicle id and mounting position description, the same pair taken
        /// by GetPressureByIndividualVehcleIdAndMountinPositionAsync.
        /// </summary>
        Task<VehicleLayoutMountingPosition> GetVehicleLayoutMountingPosition(int individualVehicleId, string mountingPositionDescription);

        Task<UntrackedInspection> GetLastUntrackedInspectionForInService(int vehicleId);

        /// <summary>
        /// Each element pairs an UntrackedInspection with a named int
        /// UntrackedVehicleInspectionGroupId. The first tuple element is unnamed, so callers reach
        /// it as Item1.
        /// </summary>
        Task<IEnumerable<(UntrackedInspection, int UntrackedVehicleInspectionGroupId)>> GetDepotVehiclesLatestInspection(int depotId);

		Task<List<PerformanceTrackingTire>> GetPerformanceTrackingTiresByIsUpdated();
        /// <summary>
        /// Both update methods return a plain Task with no result, unlike the bool returned by
        /// SaveInspectionAsync.
        /// </summary>
        Task UpdateUntrackedInspection(UntrackedInspection untrackedInspection);
        Task UpdateUntrackedInspectionDetail(UntrackedInspectionDetail detail);
    }
}
