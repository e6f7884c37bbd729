/*
 * Declares the untracked inspection contract, including every member of ISyncRequiredService.
 * Members cover id allocation for new inspections and inspection groups, saving and reading
 * inspections and their details, lookups by vehicle, depot, date and group, uploads of inspections
 * and detail photos, and up-sync handling. Three members, the damage name and level lookups and
 * the inspection date, are synchronous and work on collections the caller supplies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.Domain.Model;
using System;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IUntrackedInspectionService : ISyncRequiredService
    {
        /// <summary>
        /// The two id members take no arguments and return int tasks; a new group and a new
        /// inspection each need their own call.
        /// </summary>
        Task<int> GetNextNewInspectionGroupIdAsync();

        Task<int> GetNextNewInspectionIdAsync();

        Task<bool> SaveInspectionAsync(UntrackedInspection untrackedInspection);

        Task<List<UntrackedInspectionCategory>> GetInspectionCategoriesAsync(int vehicleId);

        Task<UntrackedInspection> GetInspectionAsync(int inspectionId);

        Task<UntrackedInspectionInfo> GetInspectionInfoByVehicleIdandMPAsync(int vehicleId, string mountingPosCode);

        /// <summary>
        /// GetDamageName and GetDamageLevel below share parameters, a Damage collection and one
        /// UntrackedInspectionDetail, and return a string and an int respectively.
        /// </summary>
        string GetDamageName(IReadOnlyCollection<Damage> damage, UntrackedInspectionDetail inspectionDetail);

        /// <summary>
        /// Both checks return bools; the duplicate check takes an explicit date, while the today
        /// check takes only the vehicle id.
        /// </summary>
        Task<bool> IsDuplicateInspection(int vehicleId, DateTime inpsectionDate);

        Task<bool> HasTodayInspection(int vehicleId);

        Task<List<UntrackedInspection>> GetDepotInspectionAsync(int depotId);

        Task DownloadRecentInspectionsInfoByFleetAsync(int fleetId);

        /// <summary>
        /// Returns a list of Result objects for one inspection id rather than a single flag.
        /// </summary>
        Task<List<Result>> UploadInspectionsAsync(int untrackedInspectionId);

        Task<string> MoveToLocalInspectionDetailPhotoAsync(string path, int untrackedInspectionId);

        Task<List<UntrackedInspection>> GetDepotInspectionByDateAsync(int depotId, DateTime selectedDate);

        Task<List<UntrackedInspectionDetail>> GetInspectionDetailSuggestedServicesReportAsync(List<UntrackedInspection> untrackedInspection);

        Task<Vehicle> GetVehicle(int untrackedInspectionId);

        /// <summary>
        /// Returns a plain DateTime rather than DateTime?, so the caller has no null result to
        /// check.
        /// </summary>
        DateTime GetInspectionDate(List<UntrackedInspection> untrackedInspection);

        int GetDamageLevel(IReadOnlyCollection<Damage> damage, UntrackedInspectionDetail inspectionDetail);

        /// <summary>
        /// Takes a list of vehicle ids and a single date.
        /// </summary>
        Task<List<UntrackedInspection>> GetUntrackedInspectionByVehicleIdAndInspectionDate(List<int> vehicleId, DateTime inspectionDate);

        Task<IReadOnlyCollection<UntrackedVehicleInspectionGroup>> GetInspectionGroups(int depotId);

        Task<double?> GetPressureByIndividualVehcleIdAndMountinPositionAsync(int individualVehicleId, string mountingPositionDescription);

        Task<List<UntrackedInspectionDetail>> GetUntrackedInspectionDetails(int untrackedInspectionId);

        Task<UntrackedInspection> GetLastInspectionForInspectionGroup(int inspectionGroupId);

        Task<UntrackedVehicleInspectionGroup> SaveUntrackedVehicleInspectionGroup(UntrackedVehicleInspectionGroup untrackedVehicleInspectionGroup);

        Task<IReadOnlyCollection<UntrackedInspection>> GetInspectionsByGroup(UntrackedVehicleInspectionGroup selectedInspectionGroup);

        /// <summary>
        /// Each item is a named tuple pairing an UntrackedInspection with an int VehicleId, so the
        /// vehicle id travels next to its inspection.
        /// </summary>
        Task<IEnumerable<(UntrackedInspection Inspection, int VehicleId)>> GetDepotVehiclesLatestInspection(int depotId);

        Task<UntrackedInspection> GetLastUntrackedInspectionForInService(int vehicleId);

        Task<UntrackedInspection> GetVehicleInspectionByGroup(int vehicleId, int inspectionGroupId);

        Task<UntrackedVehicleInspectionGroup> GetInspectionGroupById(int untrackedInspectionGroupId);

        /// <summary>
        /// Up-sync members take different model types: an UpSyncModel here, an
        /// INSTASyncResponseModel for the response and an INSTASyncModel on failure.
        /// </summary>
        Task SetUpdatedINSTAData(UpSyncModel upSyncModel);

        Task DoProcessUpSyncResponse(INSTASyncResponseModel instaSyncResponseModel);

        /// <summary>
        /// The detail photo upload is keyed by a string unique id, not by an int like most other
        /// members here.
        /// </summary>
        Task<bool> UploadInspectionDetailPhotoAsync(string untrackedInspectionDetailUniqueId, string path);

        Task ProcessUpSyncFailed(INSTASyncModel INSTASyncModel);
    }
}
