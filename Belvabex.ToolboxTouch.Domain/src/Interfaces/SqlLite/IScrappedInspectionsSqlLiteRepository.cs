/*
 * Declares local storage access for scrapped inspections and their related records. These are
 * inspection groups, conditions, photos with their own photo conditions, local photos addressed by
 * table name and row, and scanner codes. Every member returns a Task. GetNext...IdAsync methods
 * supply ids for new groups and scanner codes. The GetNewOrUpdated... methods,
 * IsSyncUpRequiredAsync and GetUpdatedScrappedInspection return sets of inspections, groups,
 * photos or codes, alongside Delete... methods that remove them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IScrappedInspectionsSqlLiteRepository
    {
        Task<List<ScrappedInspection>> GetScrappedInspectionsAsync(int fleetId);

        Task<List<ScrappedInspection>> GetScrappedInspectionByDepotAsync(int depotId);

        Task<List<ScrappedInspection>> GetScrappedInspectionsByInspectionIdAsync(int inspectionId);

        Task<string> GetNewTireInfoAsync(int fleetNewTireId);

        Task<string> GetRetreadTireInfoAsync(int fleetRetreadTireId);

        /// <summary>
        /// Returns a bool, whereas SaveScrappedInspection near the end returns a plain Task. Only
        /// the bool-returning save methods give callers a value to check.
        /// </summary>
        Task<bool> InserScrappedtInspectionAsync(ScrappedInspection scrappedInspection);

        Task<bool> SaveScrappedInspectionAsync(ScrappedInspection scrappedInspection);

        /// <summary>
        /// Local photos are addressed by a table name plus row id, the same pair
        /// DeleteLocalPhotoAsync takes. One photo store can therefore serve rows of different
        /// tables.
        /// </summary>
        Task<LocalPhoto> GetPhoto(string tableName, int scrappedInspectionId);

        Task SaveLocalPhotoAsync(LocalPhoto localPhoto);

        Task DeleteLocalPhotoAsync(string tableName, int rowId);

        /// <summary>
        /// Takes an id and returns an int, unlike DeleteScrappedInspectionAsync, which takes the
        /// entity and returns a plain Task.
        /// </summary>
        Task<int> DeleteScrappedInspectionLocallyAsync(int scrappedInspectionId);

        Task<ScrappedInspection> GetScrappedInspectionAsync(int inspectionId);

        Task<bool> SaveScrappedInspectionLocallyAsync(ScrappedInspection inspection);

        Task<List<ScrappedInspection>> GetUpdatedScrappedInspection();

        Task<bool> IsSyncUpRequiredAsync();

        Task<ScrappedInspectionGroup> GetScrappedInspectionGroupByIdAsync(int id);

        Task<IReadOnlyCollection<ScrappedInspectionGroup>> GetScrappedInspectionGroupsAsync(int depotId);

        Task<IReadOnlyCollection<ScrappedInspection>> GetScrappedInspectionsByGroupAsync(ScrappedInspectionGroup inspectionGroup);

        /// <summary>
        /// Supplies an id for a group before SaveScrappedInspectionGroupAsync stores it. That save
        /// returns a ScrappedInspectionGroup, which callers can use in place of the object they
        /// passed in.
        /// </summary>
        Task<int> GetNextNewScrappedInspectionGroupIdAsync();

        Task<ScrappedInspectionGroup> SaveScrappedInspectionGroupAsync(ScrappedInspectionGroup scrappedInspectionGroup);

        /// <summary>
        /// Loads an inspection together with its conditions and photos in one call.
        /// GetScrappedInspectionConditionsAsync and GetScrappedInspectionPhotosAsync fetch those
        /// parts separately by the same inspection id.
        /// </summary>
        Task<ScrappedInspection> GetScrappedInspectionWithConditionsAndPhotosAsync(int inspectionId);

        Task<IEnumerable<ScrappedInspectionPhoto>> GetScrappedInspectionPhotosAsync(int inspectionId);

        Task<IReadOnlyCollection<ScrappedInspectionGroup>> GetNewOrUpdatedScrappedInspectionGroups();

        Task DeleteScrappedInspectionGroupAsync(ScrappedInspectionGroup scrappedInspectionGroup);

        Task DeleteScrappedInspectionAsync(ScrappedInspection scrappedInspection);

        Task DeleteScrappedInspectionConditionsAsync(IEnumerable<ScrappedInspectionCondition> conditions);

        Task<IReadOnlyCollection<ScrappedInspectionCondition>> GetScrappedInspectionConditionsAsync(int inspectionId);

        Task SaveScrappedInspectionConditionAsync(ScrappedInspectionCondition condition);

        Task DeleteScrappedInspectionPhotosAsync(IEnumerable<ScrappedInspectionPhoto> photos);

        Task DeleteScrappedInspectionPhotoAsync(ScrappedInspectionPhoto photo);

        Task<IReadOnlyCollection<ScrappedInspectionPhoto>> GetAllScrappedInspectionPhotosAsync(int inspectionId);

        Task SaveScrappedInspectionPhotoAsync(ScrappedInspectionPhoto inspectionPhoto);

        /// <summary>
        /// Returns photos together with their conditions.
        /// DeleteScrappedInspectionPhotoConditionsAsync and
        /// SaveScrappedInspectionPhotoConditionAsync act on those ScrappedInspectionPhotoCondition
        /// records.
        /// </summary>
        Task<IReadOnlyCollection<ScrappedInspectionPhoto>> GetNewOrUpdatedScrappedInspectionPhotosWithConditions();

        Task DeleteScrappedInspectionPhotoConditionsAsync(IEnumerable<ScrappedInspectionPhotoCondition> photoConditions);

        Task SaveScrappedInspectionPhotoConditionAsync(ScrappedInspectionPhotoCondition photoCondition);

        Task<ScrappedInspection> GetScrappedInspectionByInspectionIdAsync(int inspectionId);

        Task<ScrappedInspectionPhoto> GetScrappedInspectionphotoByIdAsync(int scrappedInspectionphotoId);

        /// <summary>
        /// Scanner codes can be found by RFID hex string, by id, or by item code, company code and
        /// long serial number. New ones take an id from GetNextNewScannerCodeIdAsync.
        /// </summary>
        Task<ScannerCode> GetScannerCodeAsync(string rfidHex);

        Task<ScannerCode> GetScannerCodeByIdAsync(int id);

        Task<int> GetNextNewScannerCodeIdAsync();

        Task SaveScannerCodeAsync(ScannerCode scannerCode);

        Task<int> DeleteScannerCodeLocallyAsync(int scannerCodeId);

        Task<IReadOnlyCollection<ScannerCode>> GetNewOrUpdatedScannerCodes();

        Task<ScannerCode> GetScannerCodeByItemCodeandCompanyCodeAsync(int itemCode, int CompanyCode, long serialNumber);

        Task SaveScrappedInspection(ScrappedInspection scrappedInspection);
        Task UpdateScrappedInspectionaPhoto(ScrappedInspectionPhoto scrappedInspectionPhoto);
    }
}
