/*
 * Keeps scrapped inspections in step across a local SQLite store, an HTTP back end and the device
 * file system. Plain reads and writes pass straight to the SQLite repository, while the photo
 * methods move, download and upload image files kept under images/ScrappedInspectionPhotos
 * folders. Up-sync has two routes: DoSyncUpAsync uploads pending groups and then inspections one
 * call at a time, while SetUpdatedOOSTAData fills a batch model whose reply goes to
 * DoProcessUpSyncResponse, or to ProcessUpSyncFailed when the batch fails. Records created on the
 * device carry ids below zero; once the server returns an id, each one is deleted and saved again
 * under it, and its inspections, conditions and photos are re-pointed to the new id. Steps that
 * need the server first ask the platform service whether the device is connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using PCLStorage;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite;

namespace Belvabex.ToolboxTouch.Services
{
    /// <summary>
    /// Serves as the sync-required service through IsSyncUpRequiredAsync and DoSyncUpAsync, and
    /// keeps no state beyond the three injected collaborators.
    /// </summary>
    public class ScrappedInspectionsService : IScrappedInspectionService, ISyncRequiredService
    {
        private readonly IScrappedInspectionsSqlLiteRepository scrappedInspectionsSqlLiteRepository;
        private readonly IScrappedInspectionsHttpRepository scrappedInspectionsHttpRepository;
        private readonly IPlatformService platformService;

        /// <summary>
        /// Together with ScrappedInspectionFolder this names the
        /// LocalStorage/images/ScrappedInspectionPhotos folder that photos downloaded from the
        /// server are written to.
        /// </summary>
        private const string ImagesPath = "images";
        private const string ScrappedInspectionFolder = "ScrappedInspectionPhotos";

        public ScrappedInspectionsService(IScrappedInspectionsSqlLiteRepository scrappedInspectionsSqlLiteRepository, IScrappedInspectionsHttpRepository scrappedInspectionsHttpRepository
            , IMasterService masterService, IFleetService fleetService, IIncrementalSyncSqlLiteRepository incrementSyncRepository
            , IFleetSqlLiteRepository fleetSqlLiteRepository, IPlatformService platformService)
        {
            this.scrappedInspectionsSqlLiteRepository = scrappedInspectionsSqlLiteRepository;
            this.scrappedInspectionsHttpRepository = scrappedInspectionsHttpRepository;
            this.platformService = platformService;
        }

        /// <summary>
        /// This and the lookups and saves that follow pass straight to the SQLite repository and
        /// return its result unchanged.
        /// </summary>
        public async Task<List<ScrappedInspection>> GetScrappedInspectionsAsync(int fleetId)
        {

            return await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionsAsync(fleetId);
        }

        public async Task<List<ScrappedInspection>> GetScrappedInspectionByDepotAsync(int depotId)
        {
            return await this.scrappedInspectionsSqlLiteRepository.GetScrappedInspectionByDepotAsync(depotId);
        }

        public async Task<List<ScrappedInspection>> GetScrappedInspectionsByInspectionIdAsync(int inspectionId)
        {
            return await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionsByInspectionIdAsync(inspectionId);
        }

        public async Task<ScrappedInspection> GetScrappedInspectionByInspectionIdAsync(int inspectionId)
        {
            return await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionByInspectionIdAsync(inspectionId);
        }

        public async Task<ScrappedInspectionPhoto> GetScrappedInspectionphotoByIdAsync(int scrappedInspectionphotoId)
        {
            return await this.scrappedInspectionsSqlLiteRepository.GetScrappedInspectionphotoByIdAsync(scrappedInspectionphotoId);
        }

        public async Task<string> GetNewTireInfoAsync(int fleetNewTireId)
        {
            return await scrappedInspectionsSqlLiteRepository.GetNewTireInfoAsync(fleetNewTireId);
        }

        public async Task<string> GetRetreadTireInfoAsync(int fleetRetreadTireId)
        {
            return await scrappedInspectionsSqlLiteRepository.GetRetreadTireInfoAsync(fleetRetreadTireId);
        }

        public async Task<bool> InserScrappedtInspectionAsync(ScrappedInspection scrappedInspection)
        {
            return await scrappedInspectionsSqlLiteRepository.InserScrappedtInspectionAsync(scrappedInspection);
        }

        public async Task<bool> SaveScrappedInspectionAsync(ScrappedInspection scrappedInspection)
        {
            return await scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionAsync(scrappedInspection);
        }

        /// <summary>
        /// Moves a photo out of a folder named Temp into Temp/images/ScrappedInspectionPhotos and
        /// returns the path it ends up at; in every other case the path that comes back points to
        /// the same file as the one passed in.
        /// </summary>
        public async Task<string> MoveToLocalInspectionDetailPhotoAsync(string path, int scrappedInspectionDetailId)
        {
            string splitString = "/";

            string[] paths;
            string dir;
            string fn;

            // When nothing exists at the path, the caller gets the path back unchanged.
            var file = await FileSystem.Current.GetFileFromPathAsync(path);
            if (file == null)
            {
                return path;
            }
            fn = file.Name;

            // The directory is whatever comes before the file name, e.g. "/data/Temp/57.JPG" split
            // on "57.JPG" gives "/data/Temp/".
            dir = path.Split(new string[] { fn }, StringSplitOptions.RemoveEmptyEntries)[0];

            var localFolder = await FileSystem.Current.GetFolderFromPathAsync(dir);
            var sourcefile = await FileSystem.Current.GetFileFromPathAsync(path);
            if (await localFolder.CheckExistsAsync(sourcefile.Name) == ExistenceCheckResult.FileExists)
            {
                var selectedfile = await localFolder.GetFileAsync(sourcefile.Name);

                string pathPiece = null;
                paths = localFolder.Path.Split(new string[] { splitString }, StringSplitOptions.RemoveEmptyEntries);
                // Only the last folder segment is compared, ignoring case, so ".../TEMP/" and
                // ".../temp/" both take the move branch.
                if (paths[paths.Length - 1].ToLower() == "temp")
                {
                    var imagesFolderLoc = await localFolder.CreateFolderAsync("images", CreationCollisionOption.OpenIfExists);
                    var photosFolderLoc = await imagesFolderLoc.CreateFolderAsync("ScrappedInspectionPhotos", CreationCollisionOption.OpenIfExists);
                    // An empty target file is created first and the move then overwrites it, so a
                    // photo already filed under the same name is replaced.
                    var new_file = await photosFolderLoc.CreateFileAsync(selectedfile.Name, CreationCollisionOption.ReplaceExisting);
                    await selectedfile.MoveAsync(new_file.Path, NameCollisionOption.ReplaceExisting);
                    pathPiece = new_file.Path;

                }
                else
                {
                    // A file that is not in a Temp folder stays where it is and its own path is
                    // returned.
                    pathPiece = selectedfile.Path;
                }

                return pathPiece;
            }
            else
            {
                return path;
            }
        }

        /// <summary>
        /// Returns the local path of an inspection's photo, downloading it from the server when no
        /// local record exists; it returns an empty string when the inspection has no photo, or
        /// when no record exists and the device is offline or the download yields nothing.
        /// </summary>
        public async Task<string> GetScrappedInspectionPhotoAysnc(int scrappedInspectionId)
        {
            var photoPath = string.Empty;
            ScrappedInspection _inspection = await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionAsync(scrappedInspectionId);
            IFolder parent = FileSystem.Current.LocalStorage;
            // Both folders are created on first use and opened after that, so this call also makes
            // sure the download target exists.
            var untrackedInspectionDetailsFolder = await ((await parent.CreateFolderAsync(ImagesPath, CreationCollisionOption.OpenIfExists)).CreateFolderAsync(ScrappedInspectionFolder, CreationCollisionOption.OpenIfExists));

            if (_inspection.IsPhotoAvailable)
            {
                // A stored local photo record is used before any download is tried.
                var _photo = await scrappedInspectionsSqlLiteRepository.GetPhoto(PhotoUploadTable.ScrappedInspectionPhotos.ToString(), scrappedInspectionId);
                if (_photo != null)
                    //check inspectionDetail available in user's documents/application data folder
                    photoPath = _photo.ImagePath;
                else
                {
                    var fromOnline = await platformService.IsConnectedToNetwork();
                    if (fromOnline)
                    {
                        // The downloaded file is named after the inspection id, e.g. id 57 is
                        // saved as "57.JPG", and a later download for the same id overwrites it.
                        string filename = _inspection.Id.ToString() + ".JPG";
                        var photoBytes = await scrappedInspectionsHttpRepository.GetScrappedInspectionPhoto(_inspection.Id);
                        if (photoBytes != null)
                        {
                            var latestFile = await untrackedInspectionDetailsFolder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
                            using (var fileHandler = await latestFile.OpenAsync(FileAccess.ReadAndWrite))
                            {
                                await fileHandler.WriteAsync(photoBytes, 0, photoBytes.Length);
                            }
                            if (latestFile != null)
                            {
                                // The record is keyed by the ScrappedInspectionPhotos table name
                                // and the inspection id, which is the same pair that GetPhoto
                                // reads, so the next call finds it and skips the download.
                                await scrappedInspectionsSqlLiteRepository.SaveLocalPhotoAsync(new LocalPhoto() { ImagePath = latestFile.Path, IsUpdated = false, TableName = PhotoUploadTable.ScrappedInspectionPhotos.ToString(), CreateDateTime = DateTime.Now, RowId = _inspection.Id, FileName = latestFile.Name, IsProfilePhoto = true });
                            }
                            _inspection.IsPhotoAvailable = true;
                        }

                        // The record is read back so the returned path is the one that is stored,
                        // not the one just written.
                        var returnPhotoPath = await scrappedInspectionsSqlLiteRepository.GetPhoto(PhotoUploadTable.ScrappedInspectionPhotos.ToString(), scrappedInspectionId);
                        if (returnPhotoPath != null)
                        {
                            photoPath = returnPhotoPath.ImagePath;
                        }
                    }
                }
            }
            return photoPath;
        }

        /// <summary>
        /// An id above zero means the server knows the record, so it is deleted there first and
        /// locally only after the server accepts; any other id is removed locally only.
        /// </summary>
        public async Task<bool> DeleteScrappedInspectionAsync(int scrappedInspectionId)
        {
            var success = true;
            if (scrappedInspectionId > 0)
            {
                var fromOnline = await platformService.IsConnectedToNetwork();
                if (fromOnline)
                {
                    var deleteResult = await scrappedInspectionsHttpRepository.DeleteScrappedInspectionOnlineAsync(scrappedInspectionId);
                    // A null reply counts as success and the local row is still deleted; only a
                    // reply that reports an error keeps the row.
                    if (deleteResult != null && deleteResult.HasError)
                    {
                        success = false;
                    }
                    else
                    {
                        await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionLocallyAsync(scrappedInspectionId);
                    }
                }
                else
                {
                    // Deleting a server-known record while offline fails and leaves the local row
                    // untouched.
                    success = false;
                }
            }
            else
            {
                var result = await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionLocallyAsync(scrappedInspectionId);
                // For a local-only record, success depends on the repository reporting at least
                // one row removed, e.g. 0 rows gives false.
                if (result <= 0)
                {
                    success = false;
                }
            }
            return success;
        }

        public async Task<bool> IsSyncUpRequiredAsync()
        {
            return await scrappedInspectionsSqlLiteRepository.IsSyncUpRequiredAsync();
        }

        /// <summary>
        /// Groups go first because uploading a new group re-points its inspections to the server
        /// group id before the inspection pass reads them.
        /// </summary>
        public async Task<List<Result>> DoSyncUpAsync()
        {
            var scrappedInspectionGroupResults = await DoSyncUpScrappedInspectionGroups();
            var scrappedInspectionResults = await DoSyncUpScrappedInspections();
            // Only failures come back: group errors first, then inspection errors; an empty list
            // means everything synced.
            return scrappedInspectionGroupResults.Concat(scrappedInspectionResults).ToList();
        }

        /// <summary>
        /// The row under the old id is deleted before the id changes; the caller must save the
        /// returned photo for it to exist under the new id.
        /// </summary>
        public async Task<ScrappedInspectionPhoto> PrepareNewScrappedInspectionPhotoForSave(ScrappedInspectionPhoto inspectionPhoto, int newId)
        {
            await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionPhotoAsync(inspectionPhoto);
            inspectionPhoto.Id = newId;
            return inspectionPhoto;
        }

        /// <summary>
        /// The condition rows are deleted and then saved again carrying the new photo id, e.g.
        /// conditions of photo -2 move to photo 340.
        /// </summary>
        public async Task UpdateScrappedInspectionPhotoConditionForNewlySyncedPhoto(IEnumerable<ScrappedInspectionPhotoCondition> inspectionPhotoConditions, int newPhotoId)
        {
            await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionPhotoConditionsAsync(inspectionPhotoConditions);
            foreach (var condition in inspectionPhotoConditions)
            {
                condition.ScrappedInspectionPhotoId = newPhotoId;
                await scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionPhotoConditionAsync(condition);
            }
        }

        /// <summary>
        /// Groups with no inspections are dropped before upload, and each remaining list is matched
        /// back to its group through the group id of its first inspection.
        /// </summary>
        private async Task<List<Result>> DoSyncUpScrappedInspectionGroups()
        {
            var groups = await scrappedInspectionsSqlLiteRepository.GetNewOrUpdatedScrappedInspectionGroups();

            // All group uploads run at once through Task.WhenAll, and only results with an error
            // are kept.
            return (await Task.WhenAll(((await GetScrappedInspectionListsByGroups(groups))
                .Select(inspections => new
                {
                    Group = groups.FirstOrDefault(group => group.Id == inspections.FirstOrDefault()?.ScrappedInspectionGroupId),
                    ScrappedInspections = inspections
                }))
                .Select(group => UploadScrappedInspectionGroup(group.Group, group.ScrappedInspections))))
                .Where(result => result.HasError)
                .ToList();
        }

        /// <summary>
        /// On an error reply the group is returned without being settled, so it stays pending for
        /// the next sync.
        /// </summary>
        private async Task<Result> UploadScrappedInspectionGroup(
            ScrappedInspectionGroup inspectionGroup,
            IReadOnlyCollection<ScrappedInspection> scrappedInspections)
        {
            // SpecifyKind marks the date as UTC without shifting its value.
            inspectionGroup.Date = DateTime.SpecifyKind(inspectionGroup.Date, DateTimeKind.Utc);

            var result = await scrappedInspectionsHttpRepository
                .UploadScrappedInspectionGroup(inspectionGroup);

            if (result.HasError)
            {
                return result;
            }

            await SettleScrappedInspectionGroupAsync(inspectionGroup, scrappedInspections, result.Id);

            return result;
        }

        /// <summary>
        /// A new group is moved to the server id along with its inspections; every group, new or
        /// not, is then marked as no longer updated and saved.
        /// </summary>
        private async Task SettleScrappedInspectionGroupAsync(ScrappedInspectionGroup inspectionGroup, IReadOnlyCollection<ScrappedInspection> scrappedInspections, int newId)
        {
            if (inspectionGroup.Id < 0)
            {
                inspectionGroup = await PrepareNewScrappedInspectionGroupForSave(inspectionGroup, newId);
                await UpdateScrappedInspectionForNewlySyncedGroup(scrappedInspections, newId);
            }

            inspectionGroup.IsUpdated = false;
            await scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionGroupAsync(inspectionGroup);
        }

        /// <summary>
        /// Each inspection row is deleted and saved again with the new group id so its stored group
        /// key matches the server group.
        /// </summary>
        private async Task UpdateScrappedInspectionForNewlySyncedGroup(IReadOnlyCollection<ScrappedInspection> scrappedInspections, int newId)
        {
            var deleteTasks = scrappedInspections
                .Select(inspection => scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionAsync(inspection));

            foreach (var inspection in scrappedInspections)
            {
                inspection.ScrappedInspectionGroupId = newId;
            }

            await Task.WhenAll(deleteTasks);

            await Task.WhenAll(scrappedInspections
                .Select(inspection => scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionAsync(inspection)));
        }

        public async Task<ScrappedInspectionGroup> PrepareNewScrappedInspectionGroupForSave(ScrappedInspectionGroup inspectionGroup, int newId)
        {
            await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionGroupAsync(inspectionGroup);
            inspectionGroup.Id = newId;
            return inspectionGroup;
        }

        /// <summary>
        /// Lookups for every group run concurrently, and empty inspection lists are filtered out,
        /// which is what keeps empty groups from being uploaded.
        /// </summary>
        private async Task<IEnumerable<IReadOnlyCollection<ScrappedInspection>>> GetScrappedInspectionListsByGroups(IReadOnlyCollection<ScrappedInspectionGroup> inspectionGroups)
        {
            return (await Task.WhenAll(inspectionGroups.Select(group => scrappedInspectionsSqlLiteRepository.GetScrappedInspectionsByGroupAsync(group))))
                .Where(inspections => inspections.Any());
        }

        /// <summary>
        /// Inspections are uploaded one after another; any result that is missing or has an error
        /// goes into the returned list and leaves that inspection pending.
        /// </summary>
        private async Task<List<Result>> DoSyncUpScrappedInspections()
        {
            var unsuccessfulScrappedInspectionErrorResults = new List<Result>();

            var scrappedInspections = await scrappedInspectionsSqlLiteRepository.GetUpdatedScrappedInspection();

            if (scrappedInspections != null && scrappedInspections.Any())
            {
                foreach (var inspection in scrappedInspections)
                {
                    var syncResult = await UploadScrappedInspectionsAsync(inspection.Id);

                    if (syncResult != null && !syncResult.HasError)
                    {
                        await SettleScrappedInspectionAsync(inspection, syncResult);
                    }
                    else
                    {
                        unsuccessfulScrappedInspectionErrorResults.Add(syncResult);
                    }
                }
            }
            return unsuccessfulScrappedInspectionErrorResults;
        }

        /// <summary>
        /// Swaps the local row for one under the server id with the server's audit fields, then
        /// moves its conditions and photos to that id.
        /// </summary>
        private async Task SettleScrappedInspectionAsync(ScrappedInspection inspection, Result syncResult)
        {
            // Nothing is changed unless a local row was actually deleted, so an inspection that is
            // no longer stored is left alone.
            if (await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionLocallyAsync(inspection.Id) > 0)
            {
                //Will delete already sycned photo 
                await DeleteLocalPhotoAsync(PhotoUploadTable.ScrappedInspectionPhotos.ToString(), inspection.Id);

                // The old id is captured before being overwritten because conditions and photos
                // are still stored under it.
                int localInspectionId = inspection.Id;
                inspection.Id = syncResult.Id;
                inspection.IsUpdated = false;
                inspection.LastUpdateBy = syncResult.LastUpdatedBy;
                inspection.LastUpdateDateTime = syncResult.LastUpdatedDateTime;
                inspection.CreatedBy = syncResult.CreatedBy;
                inspection.CreatedDateTime = syncResult.CreatedDateTime;

                // The saved row carries the server id, is no longer marked updated, and takes its
                // created and last-updated values from the server reply.
                await scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionLocallyAsync(inspection);

                // These calls do nothing when the old id was above zero, since only new records
                // had children stored under a local id.
                await UpdateScrappedInspectionConditionsForNewlySyncInspectionAsync(localInspectionId, inspection.Id);
                await UpdateScrappedInspectionPhotoForNewlySyncInspectionAsync(localInspectionId, inspection.Id);
            }
        }

        /// <summary>
        /// Settles what the up-sync reply says the server stored, as DoSyncUpAsync settles what it
        /// sent: groups first (their inspections follow the group's server id), then inspections,
        /// then photos, each re-keyed to its server id and no longer pending.
        /// </summary>
        public async Task DoProcessUpSyncResponse(OOSTASyncResponseModel OOSTASyncResponseModel)
        {
            // A reply without a scrapped-inspection section leaves local data untouched.
            var response = OOSTASyncResponseModel?.ScrappedInspectionsResponse;
            if (response == null)
            {
                return;
            }

            // Failed replies and replies without a server model are skipped, so those records stay
            // pending.
            foreach (var reply in response.ScrappedInspectionGroupModels.Where(reply => reply.IsSuccess && reply.scrappedInspectionGroupModel != null))
            {
                var group = await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionGroupByIdAsync(reply.LocalRecordId);
                if (group != null)
                {
                    // The group's inspections are read before settling so they can follow the
                    // group to its server id.
                    await SettleScrappedInspectionGroupAsync(group, await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionsByGroupAsync(group), reply.scrappedInspectionGroupModel.Id);
                }
            }

            foreach (var reply in response.ScrappedInspectionModels.Where(reply => reply.IsSuccess && reply.scrappedInspectionModel != null))
            {
                var inspection = await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionAsync(reply.LocalRecordId);
                if (inspection != null)
                {
                    var serverCopy = reply.scrappedInspectionModel;
                    // A Result is built from the server copy so that the direct upload and the
                    // batch reply settle inspections through the same method.
                    await SettleScrappedInspectionAsync(inspection, new Result { Id = serverCopy.Id, LastUpdatedBy = serverCopy.LastUpdateBy, LastUpdatedDateTime = serverCopy.LastUpdateDateTime, CreatedBy = serverCopy.CreatedBy, CreatedDateTime = serverCopy.CreatedDateTime });
                }
            }

            foreach (var reply in response.ScrappedInspectionPhotoModels.Where(reply => reply.IsSuccess && reply.scrappedInspectionPhotoModel != null))
            {
                // Because inspections are settled above, photos of newly created inspections have
                // already been moved to the server inspection id by the time this lookup runs; the
                // photo is picked by its local id.
                var photo = (await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionPhotosAsync(reply.scrappedInspectionPhotoModel.ScrappedInspectionId)).FirstOrDefault(p => p.Id == reply.LocalRecordId);
                if (photo != null)
                {
                    // The photo row is replaced under its server id and its conditions are
                    // re-pointed before it is saved as no longer pending.
                    photo = await PrepareNewScrappedInspectionPhotoForSave(photo, reply.scrappedInspectionPhotoModel.Id);
                    await UpdateScrappedInspectionPhotoConditionForNewlySyncedPhoto(photo.ScrappedInspectionPhotoConditions, photo.Id);
                    photo.IsUpdated = false;
                    photo.IsPhotoPathUpdated = false;
                    await scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionPhotoAsync(photo);
                }
            }
        }

        /// <summary>
        /// Removes the local photo record stored under the ScrappedInspectionPhotos table name and
        /// the inspection id, the same pair GetScrappedInspectionPhotoAysnc saves and reads.
        /// </summary>
        public async Task DeleteLocalPhotoAsync(string RecordName, int InspectionId)
        {
            await scrappedInspectionsSqlLiteRepository.DeleteLocalPhotoAsync(PhotoUploadTable.ScrappedInspectionPhotos.ToString(), InspectionId);
        }

        public async Task UpdateScrappedInspectionConditionsForNewlySyncInspectionAsync(int oldInspectionId, int newInspectionId)
        {
            // Any id of zero or below counts as a new inspection, e.g. -3 is re-keyed while 15
            // returns at once.
            if (oldInspectionId > 0)
            {
                return; //only update when new inspection condition sync
            }
            var scrappedInspectionConditions = await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionConditionsAsync(oldInspectionId);
            // Condition rows are deleted and then saved again with the new inspection id, e.g.
            // conditions under -3 end up under server id 812.
            await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionConditionsAsync(scrappedInspectionConditions);

            foreach (var condition in scrappedInspectionConditions)
            {
                condition.ScrappedInspectionId = newInspectionId;
                await scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionConditionAsync(condition);
            }
        }

        public async Task UpdateScrappedInspectionPhotoForNewlySyncInspectionAsync(int oldInspectionId, int newInspectionId)
        {
            if (oldInspectionId > 0)
            {
                return; //only update when new inspection photos sync
            }

            // Photo rows are handled the same way as the conditions above: deleted, then saved
            // again under the new inspection id.
            var scrappedInspectionPhotos = await scrappedInspectionsSqlLiteRepository.GetAllScrappedInspectionPhotosAsync(oldInspectionId);
            await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionPhotosAsync(scrappedInspectionPhotos);

            foreach (var photo in scrappedInspectionPhotos)
            {
                photo.ScrappedInspectionId = newInspectionId;
                await scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionPhotoAsync(photo);
            }
        }

        /// <summary>
        /// Returns null when the device is offline or the inspection is not found, otherwise the
        /// server's reply to saving the inspection.
        /// </summary>
        private async Task<Result> UploadScrappedInspectionsAsync(int scrappedInspectionid)
        {
            Result result = null;
            var fromOnline = await this.platformService.IsConnectedToNetwork();

            if (fromOnline)
            {
                // The inspection is loaded with its conditions and photos so the upload carries
                // them along.
                var _modifiedScrappedInspection = await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionWithConditionsAndPhotosAsync(scrappedInspectionid);
                if (_modifiedScrappedInspection != null)
                {
                    result = await scrappedInspectionsHttpRepository.SaveScrappedInspection
                        (_modifiedScrappedInspection);

                    return result;
                }
            }
            return result;

        }

        /// <summary>
        /// Fills the batch sync model with pending scanner codes, groups, inspections and photos; a
        /// category with nothing pending leaves its model property as it was.
        /// </summary>
        public async Task SetUpdatedOOSTAData(UpSyncModel upSyncModel)
        {
            var newOrModifiedScannerCodes = await scrappedInspectionsSqlLiteRepository.GetNewOrUpdatedScannerCodes();

            if (newOrModifiedScannerCodes != null && newOrModifiedScannerCodes.Any())
            {
                upSyncModel.OOSTASyncModel.ScannerCodes = newOrModifiedScannerCodes.ToList();
            }

            var newOrModifiedInspectionGroups = await scrappedInspectionsSqlLiteRepository.GetNewOrUpdatedScrappedInspectionGroups();

            foreach (var group in newOrModifiedInspectionGroups)
            {
                // Group dates are marked as UTC before sending, just like the direct group upload
                // does.
                group.Date = DateTime.SpecifyKind(group.Date, DateTimeKind.Utc);
            }

            if (newOrModifiedInspectionGroups != null && newOrModifiedInspectionGroups.Any())
            {
                upSyncModel.OOSTASyncModel.ScrappedInspectionGroups = newOrModifiedInspectionGroups.ToList();
            }

            var locallyModifiedInspections = await scrappedInspectionsSqlLiteRepository.GetUpdatedScrappedInspection();

            for (int i = 0; i < locallyModifiedInspections.Count; i++)
            {
                // Each pending inspection is replaced in the list by a full copy that includes its
                // conditions and photos.
                locallyModifiedInspections[i] = await scrappedInspectionsSqlLiteRepository
                    .GetScrappedInspectionWithConditionsAndPhotosAsync(locallyModifiedInspections[i].Id);
            }

            if (locallyModifiedInspections != null && locallyModifiedInspections.Any())
            {
                upSyncModel.OOSTASyncModel.ScrappedInspections = locallyModifiedInspections;
            }

            var locallyModifiedPhotos = await scrappedInspectionsSqlLiteRepository.GetNewOrUpdatedScrappedInspectionPhotosWithConditions();

            if (locallyModifiedPhotos != null && locallyModifiedPhotos.Any())
            {
                upSyncModel.OOSTASyncModel.ScrappedInspectionPhotos = locallyModifiedPhotos.ToList();
            }
        }

        /// <summary>
        /// Uploads a photo found by file name in the Temp/images/ScrappedInspectionPhotos folder
        /// beside the database, falling back to the given path, and returns false when neither file
        /// exists or any step throws.
        /// </summary>
        public async Task<bool> UploadInspectionPhotoAsync(int inspectionId, string path)
        {
            try
            {

                string[] paths;
                string splitString = "/";

                paths = path.Split(new string[] { splitString }, StringSplitOptions.RemoveEmptyEntries);
                // The file name is the last segment of the path, e.g. "a/b/57.JPG" gives "57.JPG".
                string fileName = paths[paths.Length - 1];

                // The folder chain is created if missing, so a first call on a device builds
                // Temp/images/ScrappedInspectionPhotos under the database path.
                var projectsFolder = await FileSystem.Current.GetFolderFromPathAsync(DataBaseHelperClass.GetInstance().DatabaseFilePath);
                var imagesFolder = await projectsFolder.CreateFolderAsync("Temp", CreationCollisionOption.OpenIfExists);
                var dirImages = await imagesFolder.CreateFolderAsync("images", CreationCollisionOption.OpenIfExists);
                var photosFolder = await dirImages.CreateFolderAsync("ScrappedInspectionPhotos", CreationCollisionOption.OpenIfExists);
                var sourcefile = await FileSystem.Current.GetFileFromPathAsync(photosFolder.Path + splitString + fileName);
                if (sourcefile != null)
                {
                    var stream = await sourcefile.OpenAsync(FileAccess.Read);
                    return await scrappedInspectionsHttpRepository.UploadScrappedInspectionPhoto(stream, inspectionId, sourcefile.Name);
                }
                else
                {
                    // When no file of that name is in the Temp photo folder, the file at the
                    // original path is uploaded instead.
                    var newfile = await FileSystem.Current.GetFileFromPathAsync(path);
                    if (newfile != null)
                    {
                        var stream = await newfile.OpenAsync(FileAccess.Read);
                        return await scrappedInspectionsHttpRepository.UploadScrappedInspectionPhoto(stream, inspectionId, newfile.Name);
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// The group, photo and local-save calls below delegate to the SQLite repository without
        /// added logic.
        /// </summary>
        public async Task<IReadOnlyCollection<ScrappedInspectionGroup>> GetScrappedInspectionGroupsAsync(int depotId)
        {
            return await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionGroupsAsync(depotId);
        }

        public async Task<IReadOnlyCollection<ScrappedInspection>> GetScrappedInspectionsByGroupAsync(ScrappedInspectionGroup inspectionGroup)
        {
            return await scrappedInspectionsSqlLiteRepository.GetScrappedInspectionsByGroupAsync(inspectionGroup);
        }

        public async Task<int> GetNextNewScrappedInspectionGroupIdAsync()
        {
            return await scrappedInspectionsSqlLiteRepository.GetNextNewScrappedInspectionGroupIdAsync();
        }

        public Task<ScrappedInspectionGroup> SaveScrappedInspectionGroupAsync(ScrappedInspectionGroup scrappedInspectionGroup)
        {
            return scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionGroupAsync(scrappedInspectionGroup);
        }

        public Task<ScrappedInspectionGroup> GetScrappedInspectionGroupByIdAsync(int id)
        {
            return scrappedInspectionsSqlLiteRepository.GetScrappedInspectionGroupByIdAsync(id);
        }

        public Task<ScrappedInspection> GetScrappedInspectionWithConditionsAndPhotosAsync(int inspectionId)
        {
            return scrappedInspectionsSqlLiteRepository.GetScrappedInspectionWithConditionsAndPhotosAsync(inspectionId);
        }

        public Task<IEnumerable<ScrappedInspectionPhoto>> GetScrappedInspectionPhotosAsync(int inspectionId)
        {
            return scrappedInspectionsSqlLiteRepository.GetScrappedInspectionPhotosAsync(inspectionId);
        }

        public async Task SaveScrappedInspectionsLocally(ScrappedInspection inspection)
        {
            await scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionLocallyAsync(inspection);
        }

        public async Task DeleteScrappedInspectionPhotoAsync(ScrappedInspectionPhoto scrappedInspectionphoto)
        {
            await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionPhotoAsync(scrappedInspectionphoto);
        }

        public async Task SaveScrappedInspectionPhotoAsync(ScrappedInspectionPhoto scrappedInspectionphoto)
        {
            await scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionPhotoAsync(scrappedInspectionphoto);
        }

        [Obsolete("This functionality will be removed after new photo sync implementation")]
        public async Task<bool> UploadScrappedInspectionPhotoAsync(int scrappedInspectionPhotoId, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                var fileFromStorage = await FileSystem.Current.GetFileFromPathAsync(path);
                if (fileFromStorage != null)
                {
                    var stream = await fileFromStorage.OpenAsync(FileAccess.Read);
                    return await scrappedInspectionsHttpRepository.UploadScrappedInspectionPhotoAsync(scrappedInspectionPhotoId, fileFromStorage.Name, stream);
                }
                throw new System.IO.FileNotFoundException();
            }
            return false;
        }

        public async Task<ScannerCode> GetScannerCodeAsync(string rfidHex)
        {
            return await scrappedInspectionsSqlLiteRepository.GetScannerCodeAsync(rfidHex);
        }

        public async Task<ScannerCode> GetScannerCodeByIdAsync(int id)
        {
            return await scrappedInspectionsSqlLiteRepository.GetScannerCodeByIdAsync(id);
        }

        public async Task<ScannerCode> GetScannerCodeByItemCodeandCompanyCodeAsync(int itemCode, int CompanyCode, long serialNumber)
        {
            return await scrappedInspectionsSqlLiteRepository.GetScannerCodeByItemCodeandCompanyCodeAsync(itemCode, CompanyCode, serialNumber);
        }

        public async Task<int> GetNextNewScannerCodeIdAsync()
        {
            return await scrappedInspectionsSqlLiteRepository.GetNextNewScannerCodeIdAsync();
        }

        public async Task SaveScannerCodeAsync(ScannerCode scannerCode)
        {
            await scrappedInspectionsSqlLiteRepository.SaveScannerCodeAsync(scannerCode);
        }

        public async Task<int> DeleteScannerCodeLocallyAsync(int scannerCodeId)
        {
            return await scrappedInspectionsSqlLiteRepository.DeleteScannerCodeLocallyAsync(scannerCodeId);
        }

        /// <summary>
        /// After a failed batch, records created on the device (id below zero) are deleted, and
        /// existing records are saved as no longer updated, so neither is sent again.
        /// </summary>
        public async Task ProcessUpSyncFailed(OOSTASyncModel OOSTASyncModel)
        {
            if (OOSTASyncModel == null)
            {
                return;
            }

            if (OOSTASyncModel.ScannerCodes != null)
            {
                foreach (var scannerCode in OOSTASyncModel.ScannerCodes)
                {
                    // Only new scanner codes are removed; existing codes are left as they are.
                    if (scannerCode.Id < 0)
                    {
                        await scrappedInspectionsSqlLiteRepository.DeleteScannerCodeLocallyAsync(scannerCode.Id);
                    }
                }
            }

            if (OOSTASyncModel.ScrappedInspectionGroups != null)
            {
                foreach (var group in OOSTASyncModel.ScrappedInspectionGroups)
                {
                    // New groups are deleted; existing ones are kept but no longer marked as
                    // pending.
                    if (group.Id < 0)
                    {
                        await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionGroupAsync(group);
                    }
                    else
                    {
                        group.IsUpdated = false;
                        await scrappedInspectionsSqlLiteRepository.SaveScrappedInspectionGroupAsync(group);
                    }
                }
            }

            if (OOSTASyncModel.ScrappedInspections != null)
            {
                foreach (var inspection in OOSTASyncModel.ScrappedInspections)
                {
                    // Inspections follow the same rule, and existing ones are saved through
                    // SaveScrappedInspection.
                    if (inspection.Id < 0)
                    {
                        await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionLocallyAsync(inspection.Id);
                    }
                    else
                    {
                        inspection.IsUpdated = false;
                        await scrappedInspectionsSqlLiteRepository.SaveScrappedInspection(inspection);
                    }
                }
            }

            if (OOSTASyncModel.ScrappedInspectionPhotos != null)
            {
                foreach (var photo in OOSTASyncModel.ScrappedInspectionPhotos)
                {
                    // Photos follow the same rule, and existing ones are written back through
                    // UpdateScrappedInspectionaPhoto.
                    if (photo.Id < 0)
                    {
                        await scrappedInspectionsSqlLiteRepository.DeleteScrappedInspectionPhotoAsync(photo);
                    }
                    else
                    {
                        photo.IsUpdated = false;
                        await scrappedInspectionsSqlLiteRepository.UpdateScrappedInspectionaPhoto(photo);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the HTTP repository, not the local store, and does not check the network connection
        /// first.
        /// </summary>
        public async Task<RFIDResult> GetTireDetailByRFIDAsync(string rfidHex)
        {
            return await scrappedInspectionsHttpRepository.GetTireDetailByRFIDAsync(rfidHex);
        }
    }
}
