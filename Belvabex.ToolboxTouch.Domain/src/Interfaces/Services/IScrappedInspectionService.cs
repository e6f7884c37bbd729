/*
 * Declares what a scrapped inspection service offers: scrapped inspections, their groups, photos,
 * photo conditions and scanner codes, looked up by fleet, depot, inspection, group or RFID hex.
 * Sync-up comes in through ISyncRequiredService. Its own members fill an UpSyncModel, take an
 * OOSTASyncResponseModel and handle a failed OOSTASyncModel. Several members take an old and a new
 * inspection id, or a new photo id, so child rows can be repointed once a record has a new id.
 * Prepare members take a newId of the kind the GetNextNew members return.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    /// <summary>
    /// Because it extends ISyncRequiredService, every implementation must also provide
    /// IsSyncUpRequiredAsync and DoSyncUpAsync.
    /// </summary>
    public interface IScrappedInspectionService : ISyncRequiredService
    {
        Task<List<ScrappedInspection>> GetScrappedInspectionsAsync(int fleetId);

        /// <summary>
        /// The photo comes back as a string, not as bytes or a photo object.
        /// </summary>
        Task<string> GetScrappedInspectionPhotoAysnc(int scrappedInspectionId);

        /// <summary>
        /// Save and insert both take a whole ScrappedInspection and report only a bool, not the
        /// stored id.
        /// </summary>
        Task<bool> SaveScrappedInspectionAsync(ScrappedInspection scrappedInspection);

        Task<bool> InserScrappedtInspectionAsync(ScrappedInspection scrappedInspection);

        /// <summary>
        /// Deletion is by id and reports a bool, unlike DeleteScannerCodeLocallyAsync, which
        /// returns an int.
        /// </summary>
        Task<bool> DeleteScrappedInspectionAsync(int scrappedInspectionId);

        Task<List<ScrappedInspection>> GetScrappedInspectionsByInspectionIdAsync(int inspectionId);

        Task<List<ScrappedInspection>> GetScrappedInspectionByDepotAsync(int depotId);
        Task<string> GetNewTireInfoAsync(int fleetNewTireId);
        Task<string> GetRetreadTireInfoAsync(int fleetRetreadTireId);
        /// <summary>
        /// Takes a path and a detail id and returns a string to use in place of the given path.
        /// </summary>
        Task<string> MoveToLocalInspectionDetailPhotoAsync(string path, int scrappedInspectionDetailId);

        /// <summary>
        /// Returns no value, so its work lands in the passed UpSyncModel or in state the
        /// implementation holds.
        /// </summary>
        Task SetUpdatedOOSTAData(UpSyncModel upSyncModel);
        Task<ScrappedInspectionGroup> GetScrappedInspectionGroupByIdAsync(int id);
        /// <summary>
        /// IReadOnlyCollection results cannot be added to or removed from through this type.
        /// </summary>
        Task<IReadOnlyCollection<ScrappedInspectionGroup>> GetScrappedInspectionGroupsAsync(int depotId);
        Task<IReadOnlyCollection<ScrappedInspection>> GetScrappedInspectionsByGroupAsync(ScrappedInspectionGroup inspectionGroup);
        Task<int> GetNextNewScrappedInspectionGroupIdAsync();
        Task<ScrappedInspectionGroup> SaveScrappedInspectionGroupAsync(ScrappedInspectionGroup scrappedInspectionGroup);
        Task<ScrappedInspection> GetScrappedInspectionWithConditionsAndPhotosAsync(int inspectionId);
        Task<IEnumerable<ScrappedInspectionPhoto>> GetScrappedInspectionPhotosAsync(int inspectionId);
        /// <summary>
        /// The newId is given by the caller, for example from
        /// GetNextNewScrappedInspectionGroupIdAsync.
        /// </summary>
        Task<ScrappedInspectionGroup> PrepareNewScrappedInspectionGroupForSave(ScrappedInspectionGroup inspectionGroup, int newId);
        Task<ScrappedInspection> GetScrappedInspectionByInspectionIdAsync(int inspectionId);
        Task SaveScrappedInspectionsLocally(ScrappedInspection inspection);
        Task<bool> UploadInspectionPhotoAsync(int inspectionId, string path);
        Task DeleteLocalPhotoAsync(string RecordName, int InspectionId);
        /// <summary>
        /// The conditions and photo members both take the old and the new inspection id, so both
        /// can be called after one inspection gets a new id.
        /// </summary>
        Task UpdateScrappedInspectionConditionsForNewlySyncInspectionAsync(int oldInspectionId, int newInspectionId);
        Task UpdateScrappedInspectionPhotoForNewlySyncInspectionAsync(int oldInspectionId, int newInspectionId);
        Task<ScrappedInspectionPhoto> PrepareNewScrappedInspectionPhotoForSave(ScrappedInspectionPhoto inspectionPhoto, int newId);
        Task<ScrappedInspectionPhoto> GetScrappedInspectionphotoByIdAsync(int scrappedInspectionphotoId);
        /// <summary>
        /// Takes all conditions for one photo together with that photo's new id.
        /// </summary>
        Task UpdateScrappedInspectionPhotoConditionForNewlySyncedPhoto(IEnumerable<ScrappedInspectionPhotoCondition> inspectionPhotoConditions, int newPhotoId);
        Task DeleteScrappedInspectionPhotoAsync(ScrappedInspectionPhoto scrappedInspectionphoto);
        Task SaveScrappedInspectionPhotoAsync(ScrappedInspectionPhoto scrappedInspectionphoto);
        Task<bool> UploadScrappedInspectionPhotoAsync(int scrappedInspectionPhotoId, string path);
        /// <summary>
        /// Takes the same rfidHex string form as GetTireDetailByRFIDAsync below.
        /// </summary>
        Task<ScannerCode> GetScannerCodeAsync(string rfidHex);
        Task<ScannerCode> GetScannerCodeByIdAsync(int id);
        Task<int> GetNextNewScannerCodeIdAsync();
        Task SaveScannerCodeAsync(ScannerCode scannerCode);
        Task<int> DeleteScannerCodeLocallyAsync(int scannerCodeId);
        /// <summary>
        /// The scanner code is matched on item code, company code and serial number together; the
        /// serial is a long, the others are int.
        /// </summary>
        Task<ScannerCode> GetScannerCodeByItemCodeandCompanyCodeAsync(int itemCode, int CompanyCode, long serialNumber);
        /// <summary>
        /// Takes the model that was sent, while DoProcessUpSyncResponse takes the server's response
        /// model.
        /// </summary>
        Task ProcessUpSyncFailed(OOSTASyncModel OOSTASyncModel);
        /// <summary>
        /// Settles the records the server stored from an upload batch.
        /// </summary>
        Task DoProcessUpSyncResponse(OOSTASyncResponseModel OOSTASyncResponseModel);
        Task<RFIDResult> GetTireDetailByRFIDAsync(string rfidHex);
    }
}
