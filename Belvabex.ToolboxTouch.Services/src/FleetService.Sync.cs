/*
 * Moves fleet data between the server and the device's SQLite store. Each Download method checks
 * the network, fetches through an HTTP repository and saves through a SQLite repository, while the
 * Get methods read only the local store. Incremental downloads read a stored last-download date,
 * either per table or per fleet and table, send it with the request and advance it only after the
 * save. Photos are written under images/ in PCLStorage local storage and recorded as LocalPhoto
 * rows. Sync-up takes two paths: DoSyncUpAsync uploads each flagged record one at a time, while
 * SetUpdatedFleetsandFleetData fills an up-sync bundle whose answer DoProcessUpSyncResponse
 * applies, or which ProcessUpSyncFailed rolls back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using PCLStorage;

namespace Belvabex.ToolboxTouch.Services
{
    /// <summary>
    /// The downloads, look-ups and sync-up steps of FleetService. Downloads follow the same
    /// pattern as VehicleService: nothing is fetched offline, per-fleet downloads ask for the rows
    /// changed since the last stored download date, and that date is advanced only after the rows
    /// have been saved.
    /// </summary>
    public partial class FleetService
    {
        /// <summary>
        /// Stored in LocalPhoto.TableName for fleet photos. GetPhotos and GetLatestPhotos look rows
        /// up by this same value, so changing it would hide photo rows that are already stored.
        /// </summary>
        private const string FleetPhotoTableName = "FLEET";
        /// <summary>
        /// The two constants below build images/fleets and images/fleetcontacts under local
        /// storage. Writers and readers both derive their paths from these names, so renaming one
        /// would separate new files from the ones already saved.
        /// </summary>
        private const string ImagesFolderName = "images";
        private const string FleetPhotosFolderName = "fleets";
        private const string FleetContactPhotosFolderName = "fleetcontacts";

        /// <summary>
        /// Raised when a save turns up a duplicate record and it is updated instead.
        /// </summary>
        public event EventHandler onDuplicateRecordUpdated;

        /// <summary>
        /// Used by the language-dependent look-ups and downloads. Falls back to the default code
        /// when nobody is signed in or the signed-in user has no code, so it is never null here
        /// unless the constant is.
        /// </summary>
        private string LanguageCode => accountService.CurrentUser?.LanguageCode ?? Constants.DEFAULT_LANGAUGE_CODE;

        #region Download all

        /// <summary>
        /// Runs every user-wide fleet download at once, each one gated by the shared throttler and
        /// timed by AnalyticDownloader; tasksFinished and totalTasks feed the "n/total" progress
        /// text. A failed download fails the whole call after the others have finished.
        /// </summary>
        public async Task DownloadAll(SemaphoreSlim throttler)
        {
            // The counter is shared with the progress text. It is reset before the list is built
            // so every run counts up from zero, not from where the last run stopped.
            tasksFinished = 0;

            // None of these may depend on another having finished: they all start together.
            var tasks = new List<Func<Task>>
            {
                DownloadAllFleetsAsync,
                DownloadAllAbridgedFleetsAsync,
                DownloadAllDepotsAsync,
                DownloadDepotPermissionsByUserFavoriteAsync,
                DownloadAllFleetVehicleTypesAsync,
                DownloadAllFleetVehicleLayoutsAsync,
                DownloadAllFleetNewTiresAsync,
                DownloadAllFleetRetreadsAsync,
                DownloadAllFleetContactsAsync,
                DownloadAllFleetVisitsAsync,
                DownloadGlobalValuesAsync,
                DownloadUserProfileUserNotifyByUserId,
                DownloadFleetAccountManagersByUserFavouriteAsync,
                DownloadFleetPermissionSettingsByUserFavouriteAsync,
                DownloadAllVehiclesAsync,
                DownloadAllVehicleStructuresAsync,
                DownloadAllFleetVehicleDefaultsAsync,
                DownloadAllFleetVehicleDefaultStandardsAsync,
                DownloadFleetDepotSolutionsByUserFavourite,
                DownloadTirematicsSensorsByUserFavourite,
                DownloadAllTirematicsSensorPositionMappingAsync,
                DownloadAllInspectionInfoAsync,
                DownloadAllOdometerReadingByUserFavouriteAsync,
                DownloadPerformanceTrackingInspectionsByUserFavourite,
                DownloadPerformanceTrackingTiresByCompany,
                DownloadPerformanceTrackingOdometerReadingsByCompany,
                DownloadPerformanceTrackingHistoryByUserFavorite,
            };

            // Taken from the list, so adding or removing an entry keeps the total right. It is set
            // before UpdateLoadingMessage so the first message already shows the full count, for
            // example 0 of 27.
            totalTasks = tasks.Count;
            UpdateLoadingMessage();

            // All downloads start together, and the throttler passed in limits how many run at
            // once. Task.WhenAll waits for every task and only then rethrows a failure, so one
            // failed download fails DownloadAll after the others have ended.
            await Task.WhenAll(tasks.Select(task => AnalyticDownloader(task, throttler, null)));
        }

        /// <summary>
        /// Downloads every vehicle of the user's fleets with their standards and axle details, so
        /// the fleets marked as downloaded after the full download already hold their vehicles.
        /// (Same work as VehicleService.DownloadAllVehiclesAsync, which cannot be called from here:
        /// VehicleService itself depends on IFleetService.)
        /// </summary>
        private async Task DownloadAllVehiclesAsync()
        {
            // Offline nothing happens: the stored vehicles and the vehicle last-download date stay
            // as they are.
            if (await platformService.IsConnectedToNetwork())
            {
                // All three lists are fetched before any save, so a download that throws leaves
                // every local vehicle table untouched. None of these requests takes a date, so
                // each run asks for every vehicle.
                var vehicles = await vehicleHttpRepository.DownloadAllVehiclesAsync();
                var vehicleStandards = await vehicleHttpRepository.DownloadAllVehicleStandardsAsync();
                var vehicleAxleDetails = await vehicleHttpRepository.DownloadAllVehicleAxleDetailsAsync();

                // Vehicles first, because the standards and axle details keep the rows of locally
                // edited vehicles by looking them up in the vehicle table.
                await vehicleSqlLiteRepository.SaveAllVehiclesAsync(vehicles ?? new List<Vehicle>());
                // A null list is saved as an empty list rather than being skipped, which differs
                // from the other downloads here that skip on null or empty.
                await vehicleSqlLiteRepository.SaveAllVehicleStandardsAsync(vehicleStandards ?? new List<VehicleStandard>());
                await vehicleSqlLiteRepository.SaveAllVehicleAxleDetailsAsync(vehicleAxleDetails ?? new List<VehicleAxleDetail>());
                // Only the table-wide vehicle date is advanced, after all three saves have
                // returned. If any save throws, the date keeps its earlier value.
                await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.Vehicle));
            }
        }

        #endregion

        #region Fleets

        /// <summary>
        /// The Get methods in this region read only the local store and never touch the network.
        /// They work offline and return whatever the last download or local edit left.
        /// </summary>
        public async Task<IReadOnlyCollection<Fleet>> GetFleetsAsync()
        {
            return await fleetSqlLiteRepository.GetFleetsAsync();
        }

        public async Task<Fleet> GetFleetByIdAsync(int fleetId)
        {
            return await fleetSqlLiteRepository.GetFleetByIdAsync(fleetId);
        }

        public async Task<IReadOnlyCollection<Fleet>> GetMyFleetsAsync(string currUsername)
        {
            return await fleetSqlLiteRepository.GetMyFleetsAsync(currUsername);
        }

        /// <summary>
        /// Downloads the fleets changed since the last fleet download (all of them the first
        /// time) and returns how many were saved; 0 offline or when nothing changed.
        /// </summary>
        public async Task<int> DownloadAllFleetsAsync()
        {
            var count = 0;
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.Fleet);
                // This date is read before the request so the server sends only the fleets changed
                // since then. The same date is also handed to the save.
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(tableName);
                var fleets = await fleetHttpRepository.DownloadAllFleetsAsync(lastDate);
                // Null or empty answers leave both the table and the date alone, so the next call
                // asks from the same point again.
                if (fleets != null && fleets.Count > 0)
                {
                    count = await fleetSqlLiteRepository.SaveAllFleetsAsync(fleets, lastDate);
                    // Advanced only after the save returns. If the save throws, the old date stays
                    // and the same rows are requested on the next run.
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(tableName);
                }
            }
            return count;
        }

        /// <summary>
        /// Downloads one fleet and stores it as downloaded; returns the stored fleet, or null
        /// offline or when the server has no such fleet.
        /// </summary>
        public async Task<Fleet> DownloadFleetAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var fleet = await fleetHttpRepository.DownloadFleetAsync(fleetId);
                // A fleet the server doesn't return leaves any local copy as it is. No
                // last-download date is read or advanced for this single-fleet download.
                if (fleet != null)
                {
                    return await fleetSqlLiteRepository.SaveFleetAsync(fleet);
                }
            }
            return null;
        }

        /// <summary>
        /// Overwrites the local fleet with the server copy; false offline or when the server
        /// returns nothing.
        /// </summary>
        public async Task<bool> ReplaceLocalFleetAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // Unlike DownloadFleetAsync, this goes through the replace calls on both
                // repositories. The bool returned is the result of the local replace.
                var fleet = await fleetHttpRepository.ReplaceLocalFleetAsync(fleetId);
                if (fleet != null)
                {
                    return await fleetSqlLiteRepository.ReplaceLocalFleetAsync(fleet);
                }
            }
            return false;
        }

        public async Task DownloadAllAbridgedFleetsAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var abridgedFleets = await fleetHttpRepository.DownloadAllAbridgedFleetsAsync();
                // Only null is skipped, so an empty list still reaches the save. No date is kept
                // for abridged fleets, so every call fetches the whole list.
                if (abridgedFleets != null)
                {
                    await fleetSqlLiteRepository.SaveAllAbridgedFleetsAsync(abridgedFleets);
                }
            }
        }

        public async Task<List<FleetAbridgedModel>> GetAllAbridgedFleetsAsync()
        {
            return await fleetSqlLiteRepository.GetAllAbridgedFleetsAsync();
        }

        public async Task<FleetAbridgedModel> GetAbridgedFleetByIdAsync(int fleetid)
        {
            return await fleetSqlLiteRepository.GetAbridgedFleetByIdAsync(fleetid);
        }

        public async Task DownloadGlobalValuesAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var incompleteFleetListPercentage = await fleetHttpRepository.DownloadGlobalValuesAsync();
                // The answer is not checked before saving; whatever the server returns, null
                // included, is handed to the save.
                await fleetSqlLiteRepository.SaveGlobalValuesAsync(incompleteFleetListPercentage);
            }
        }

        public async Task<bool> UpdateRefreshData(DataRefreshLog refresh)
        {
            return await fleetSqlLiteRepository.UpdateRefreshData(refresh);
        }

        public async Task UpdateIncrementalSyncRecords()
        {
            await fleetSqlLiteRepository.UpdateIncrementalSyncRecords();
        }

        /// <summary>
        /// Both item lists are built by the local repository from stored data. Nothing is
        /// downloaded, so they reflect the last sync.
        /// </summary>
        public async Task<List<CompositeModel>> BuildItemList()
        {
            return await fleetSqlLiteRepository.BuildItemList();
        }

        public async Task<List<CompositeModel>> BuildFavouriteItemList()
        {
            return await fleetSqlLiteRepository.BuildFavouriteItemList();
        }

        public async Task<Currency> GetCurrencyByFleet(int fleetId)
        {
            return await fleetSqlLiteRepository.GetCurrencyByFleet(fleetId);
        }

        /// <summary>
        /// Downloads the fleet's photo into images/fleets/{fleetId}.JPG and records it as the
        /// fleet's profile photo. Returns the local path of the fleet's latest photo, or an empty
        /// string when there is none; offline only the stored photo is looked up.
        /// </summary>
        public async Task<string> DownloadFleetPhotosAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var photoBytes = await fleetHttpRepository.DownloadFleetPhotosAsync(fleetId);
                // A null or empty answer skips the write and falls through to the stored-photo
                // look-up at the end. Unlike contact photos, nothing local is deleted.
                if (photoBytes != null && photoBytes.Length > 0)
                {
                    // The name is fixed per fleet, so each download overwrites the previous file.
                    // For example, fleet 42 always lands in images/fleets/42.JPG.
                    var fileName = $"{fleetId}.JPG";
                    var path = await WriteImageAsync(FleetPhotosFolderName, fileName, photoBytes);

                    // A row is added only when no stored photo has exactly this path, so repeated
                    // downloads of the same fleet never add a second LocalPhoto row for one file.
                    // A null list counts as no photos.
                    var storedPhotos = await fleetSqlLiteRepository.GetPhotos(FleetPhotoTableName, fleetId);
                    if (storedPhotos == null || !storedPhotos.Any(p => p.ImagePath == path))
                    {
                        // The row is marked as the profile photo with IsUpdated false, because its
                        // content came from the server and not from an edit on the device.
                        await fleetSqlLiteRepository.SaveLocalPhotoAsync(new LocalPhoto
                        {
                            TableName = FleetPhotoTableName,
                            RowId = fleetId,
                            ImagePath = path,
                            FileName = fileName,
                            CreateDateTime = DateTime.UtcNow,
                            IsProfilePhoto = true,
                            IsUpdated = false
                        });
                    }
                    // The fresh file's path is returned directly; GetLatestPhotos is not asked,
                    // even when older photo rows exist.
                    return path;
                }
            }
            return await fleetSqlLiteRepository.GetLatestPhotos(FleetPhotoTableName, fleetId);
        }

        public async Task<List<LocalPhoto>> GetPhotos(string tableName, int rowId)
        {
            return await fleetSqlLiteRepository.GetPhotos(tableName, rowId);
        }

        public async Task DeleteFleetPhotoAsync(string tableName, int rowId, string imagePath)
        {
            await fleetSqlLiteRepository.DeleteFleetPhotoAsync(tableName, rowId, imagePath);
        }

        public async Task UploadNewTireProductPendingPhoto(string fileName, int NewTireProductPendingId)
        {
            // This goes through UploadPhotoFileAsync, so the same rules apply for an empty path, a
            // missing file and error tracking. The pending id is captured in the lambda, and the
            // uploader receives the stream, the id and the file name.
            await UploadPhotoFileAsync(fileName,
                (stream, name) => fleetHttpRepository.UploadNewTireProductPendingPhoto(stream, NewTireProductPendingId, name));
        }

        public async Task UploadRetreadProductPendingPhoto(string fileName, int RetreadProductPendingId)
        {
            // These are the same steps as for a new tire product pending, with the retread
            // pending's id and uploader.
            await UploadPhotoFileAsync(fileName,
                (stream, name) => fleetHttpRepository.UploadRetreadProductPendingPhoto(stream, RetreadProductPendingId, name));
        }

        /// <summary>
        /// Opens the photo at path and hands it to upload with the last "/" segment of the path as
        /// the file name. A missing file or a failed upload is tracked and not rethrown.
        /// </summary>
        private async Task UploadPhotoFileAsync(string path, Func<System.IO.Stream, string, Task> upload)
        {
            // A null or blank path returns before any file-system access, and nothing is tracked.
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            try
            {
                // For example, /data/images/fleets/42.JPG gives 42.JPG. RemoveEmptyEntries stops a
                // trailing slash from producing an empty name. A path made only of slashes makes
                // Last throw, and the catch below tracks that.
                var fileName = path.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries).Last();
                var file = await FileSystem.Current.GetFileFromPathAsync(path);
                // When the look-up returns null, the upload is skipped quietly, with no tracking.
                if (file == null)
                {
                    return;
                }

                // The stream is disposed once the task from upload completes, so the uploader has
                // to finish reading before its task ends.
                using (var stream = await file.OpenAsync(PCLStorage.FileAccess.Read))
                {
                    await upload(stream, fileName);
                }
            }
            catch (Exception e)
            {
                // A failure while opening the file or during the upload is only tracked. Callers
                // such as DoSyncUpAsync and UploadFleetContactAsync can't tell from the return
                // whether the photo was sent.
                analyticsService.TrackError(e);
            }
        }

        /// <summary>
        /// Writes bytes to images/{folderName}/{fileName} under local storage, replacing any earlier
        /// file, and returns the file's path.
        /// </summary>
        private static async Task<string> WriteImageAsync(string folderName, string fileName, byte[] bytes)
        {
            // Creates images/ and the subfolder on first use.
            var folder = await GetImageFolderAsync(folderName);
            // ReplaceExisting gives a new, empty file in place of any earlier photo with the same
            // name, so a smaller new image leaves no bytes of the old one.
            var file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
            using (var stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
            {
                await stream.WriteAsync(bytes, 0, bytes.Length);
            }
            // The path is read after the stream is closed, so the returned file has been fully
            // written.
            return file.Path;
        }

        private static async Task<IFolder> GetImageFolderAsync(string folderName)
        {
            // OpenIfExists at both levels lets this be called any number of times: existing
            // folders and the files in them are kept.
            var imageFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync(ImagesFolderName, CreationCollisionOption.OpenIfExists);
            return await imageFolder.CreateFolderAsync(folderName, CreationCollisionOption.OpenIfExists);
        }

        #endregion

        #region Depots

        public async Task<IReadOnlyCollection<Depot>> GetDepotsAsync(int? fleetId)
        {
            return await fleetSqlLiteRepository.GetDepotsAsync(fleetId);
        }

        public async Task<Depot> GetDepotAsync(int? depotId)
        {
            return await fleetSqlLiteRepository.GetDepotAsync(depotId);
        }

        public async Task DownloadDepotsAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.Depot);
                // This is a per-fleet date, so each fleet keeps its own depot download point. It
                // is separate from the table-wide date that DownloadAllDepotsAsync advances.
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, tableName);
                var depots = await fleetHttpRepository.DownloadDepotsAsync(fleetId, lastDate);
                if (depots != null && depots.Count > 0)
                {
                    // Only this fleet's depot date moves forward, and only after the save has
                    // returned.
                    await fleetSqlLiteRepository.SaveDepotsAsync(depots);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, tableName);
                }
            }
        }

        /// <summary>
        /// Replaces the whole depot table with the server's list; an empty or missing list leaves
        /// the stored depots as they are.
        /// </summary>
        public async Task DownloadAllDepotsAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var depots = await fleetHttpRepository.DownloadAllDepotsAsync();
                // This guard keeps an empty or missing answer from reaching a save that replaces
                // the whole table.
                if (depots != null && depots.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveAllDepotsAsync(depots);
                    // Advances the table-wide depot date, which this download itself never reads.
                    // The per-fleet dates used by DownloadDepotsAsync are not touched.
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(Constants.GetTableName(Constants.TableName.Depot));
                }
            }
        }

        public async Task DownloadDepotPermissionsByUserFavoriteAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var depotPermissions = await fleetHttpRepository.DownloadDepotPermissionsByUserFavoriteAsync();
                // Stored permissions stay as they are when the server returns none, and no date is
                // kept, so each run fetches the full favourites list.
                if (depotPermissions != null && depotPermissions.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveDepotPermissionsAsync(depotPermissions);
                }
            }
        }

        /// <summary>
        /// Replaces the permissions of this one fleet with the server's list.
        /// </summary>
        public async Task DownloadDepotPermissionsAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var depotPermissions = await fleetHttpRepository.DownloadDepotPermissionsAsync(fleetId);
                // Only null is skipped. An empty list still goes to the fleet-scoped save, so a
                // fleet whose permissions were all removed on the server ends up with none stored.
                if (depotPermissions != null)
                {
                    await fleetSqlLiteRepository.SaveDepotPermissionsAsync(depotPermissions, fleetId);
                }
            }
        }

        /// <summary>
        /// Searches the server for depots within the radius (in miles) of the location.
        /// </summary>
        public async Task<List<CompositeModel>> GetNearbyDepots(Coordinate currentLocation, int searchRadiusInMiles)
        {
            // Asks the server directly, with no network check and no local fallback, so what
            // happens offline depends on the HTTP repository.
            return await fleetHttpRepository.GetNearbyDepots(currentLocation, searchRadiusInMiles);
        }

        #endregion

        #region Vehicle types, layouts, structures and policies

        public async Task<FleetVehicleType> GetFleetVehicleTypeAsync(int? fleetVehicleTypeId)
        {
            // The name look-up follows the signed-in user's language through LanguageCode, and the
            // default code when nobody is signed in.
            return await fleetSqlLiteRepository.GetFleetVehicleTypeAsync(fleetVehicleTypeId, LanguageCode);
        }

        /// <summary>
        /// Every vehicle type of the fleet, soft-deleted ones included.
        /// </summary>
        public async Task<List<FleetVehicleType>> GetAllFleetVehicleTypesAsync(int fleetId)
        {
            return await fleetSqlLiteRepository.GetAllFleetVehicleTypesAsync(fleetId);
        }

        /// <summary>
        /// Every vehicle type of the fleet, with the chassis and wheel-count names taken from the
        /// matching layout of vehicleLayouts; a type without a matching layout keeps its names.
        /// </summary>
        public async Task<List<FleetVehicleType>> GetAllFleetVehicleTypesAsync(int fleetId, List<VehicleLayout> vehicleLayouts)
        {
            // The one-argument overload is called, so soft-deleted types are included here as
            // well.
            var fleetVehicleTypes = await GetAllFleetVehicleTypesAsync(fleetId);
            if (fleetVehicleTypes != null && vehicleLayouts != null)
            {
                // The names are set on the returned objects only; nothing is written back to the
                // database here.
                foreach (var fleetVehicleType in fleetVehicleTypes)
                {
                    // The first layout whose Id matches wins, and later duplicates in
                    // vehicleLayouts are ignored. For example, a type with VehicleLayoutId 7 takes
                    // the names of the first layout with Id 7.
                    var vehicleLayout = vehicleLayouts.FirstOrDefault(l => l.Id == fleetVehicleType.VehicleLayoutId);
                    if (vehicleLayout != null)
                    {
                        fleetVehicleType.ChassisTypeName = vehicleLayout.ChassisTypeName;
                        fleetVehicleType.WheelCountName = vehicleLayout.WheelCountName;
                    }
                }
            }
            // When the repository returns null, null is returned. A null vehicleLayouts returns
            // the list with its stored names.
            return fleetVehicleTypes;
        }

        /// <summary>
        /// The fleet's vehicle types that are not soft-deleted.
        /// </summary>
        public async Task<List<FleetVehicleType>> GetFleetVehicleTypesAsync(int fleetId)
        {
            return await fleetSqlLiteRepository.GetFleetVehicleTypesAsync(fleetId);
        }

        public async Task<int> GetNextNewFleetVehicleTypeIdAsync()
        {
            // The repository picks this id. In the sync code, a negative id marks a record created
            // on the device, which is swapped for the server's id after upload.
            return await fleetSqlLiteRepository.GetNextNewFleetVehicleTypeIdAsync();
        }

        public async Task DownloadFleetVehicleTypesAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetVehicleType);
                // This is the per-fleet date for vehicle types; the table-wide download below
                // neither reads nor advances it.
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, tableName);
                var fleetVehicleTypes = await fleetHttpRepository.DownloadFleetVehicleTypesAsync(fleetId, lastDate);
                if (fleetVehicleTypes != null && fleetVehicleTypes.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveFleetVehicleTypesAsync(fleetVehicleTypes, lastDate);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, tableName);
                }
            }
        }

        public async Task DownloadAllFleetVehicleTypesAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // No date is kept, so each run fetches the full list. An empty answer leaves
                // stored types as they are.
                var fleetVehicleTypes = await fleetHttpRepository.DownloadAllFleetVehicleTypesAsync();
                if (fleetVehicleTypes != null && fleetVehicleTypes.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveAllFleetVehicleTypesAsync(fleetVehicleTypes);
                }
            }
        }

        public async Task DownloadAllFleetVehicleTypesByCompanyAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // This differs from DownloadAllFleetVehicleTypesAsync only in the HTTP call; both
                // feed the same save and keep no date.
                var fleetVehicleTypes = await fleetHttpRepository.DownloadAllFleetVehicleTypesByCompanyAsync();
                if (fleetVehicleTypes != null && fleetVehicleTypes.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveAllFleetVehicleTypesAsync(fleetVehicleTypes);
                }
            }
        }

        public async Task<List<FleetVehicleTypeAxleView>> GetFleetVehicleTypeAxlesAsync(int? fleetVehicleTypeId)
        {
            return await fleetSqlLiteRepository.GetFleetVehicleTypeAxlesAsync(fleetVehicleTypeId);
        }

        public async Task<List<FleetVehicleLayout>> GetFleetVehicleLayoutsAsync(int fleetId)
        {
            return await fleetSqlLiteRepository.GetFleetVehicleLayoutsAsync(fleetId);
        }

        public async Task<FleetVehicleLayout> GetFleetVehicleLayoutByVehicleLayout(int fleetId, int vehicleLayoutId)
        {
            return await fleetSqlLiteRepository.GetFleetVehicleLayoutByVehicleLayout(fleetId, vehicleLayoutId);
        }

        public async Task DownloadAllFleetVehicleLayoutsAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // No date is kept: each run fetches the full layout list, and an empty answer
                // leaves stored layouts as they are.
                var fleetVehicleLayouts = await fleetHttpRepository.DownloadAllFleetVehicleLayoutsAsync();
                if (fleetVehicleLayouts != null && fleetVehicleLayouts.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveAllFleetVehicleLayoutsAsync(fleetVehicleLayouts);
                }
            }
        }

        public async Task DownloadAllFleetVehicleLayoutsByCompanyAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var fleetVehicleLayouts = await fleetHttpRepository.DownloadAllFleetVehicleLayoutsByCompanyAsync();
                if (fleetVehicleLayouts != null && fleetVehicleLayouts.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveAllFleetVehicleLayoutsAsync(fleetVehicleLayouts);
                }
            }
        }

        public async Task DownloadFleetVehicleLayoutsAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetVehicleLayout);
                // The per-fleet layout date is read here and passed to the save as well, and it is
                // advanced only after the save.
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, tableName);
                var fleetVehicleLayouts = await fleetHttpRepository.DownloadFleetVehicleLayoutsAsync(fleetId, lastDate);
                if (fleetVehicleLayouts != null && fleetVehicleLayouts.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveFleetVehicleLayoutsAsync(fleetVehicleLayouts, lastDate);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, tableName);
                }
            }
        }

        public async Task<IEnumerable<FleetVehicleSizeGroupRef>> GetFleetVehicleSizeGroupRefFor(int fleetVehicleLayoutId)
        {
            return await fleetSqlLiteRepository.GetFleetVehicleSizeGroupRefFor(fleetVehicleLayoutId);
        }

        public async Task<List<ViewVehicleTypeNewVehicleLayoutMapping>> GetVehicleTypeNewVehicleLayoutMapping()
        {
            // The mapping is read in the signed-in user's language, which is the same code the
            // downloads below request.
            return await fleetSqlLiteRepository.GetVehicleTypeNewVehicleLayoutMapping(LanguageCode);
        }

        public async Task DownloadVehicleTypeNewVehicleLayoutMapping()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var mappings = await fleetHttpRepository.DownloadVehicleTypeNewVehicleLayoutMapping(LanguageCode);
                // Only null is skipped; an empty list is still handed to the save.
                if (mappings != null)
                {
                    await fleetSqlLiteRepository.SaveVehicleTypeNewVehicleLayoutMapping(mappings);
                }
            }
        }

        public async Task DownloadVehicleTypeNewVehicleLayoutMappingWithGroup()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // This is saved through the same call as
                // DownloadVehicleTypeNewVehicleLayoutMapping, so both downloads fill the same
                // stored mapping data.
                var mappings = await fleetHttpRepository.DownloadVehicleTypeNewVehicleLayoutMappingWithGroup(LanguageCode);
                if (mappings != null)
                {
                    await fleetSqlLiteRepository.SaveVehicleTypeNewVehicleLayoutMapping(mappings);
                }
            }
        }

        public async Task DownloadAllVehicleStructuresAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.VehicleStructure);
                // Vehicle structures use a table-wide date and are fetched through the vehicle
                // repositories, not the fleet ones.
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(tableName);
                var vehicleStructures = await vehicleHttpRepository.DownloadAllVehicleStructuresAsync(lastDate);
                if (vehicleStructures != null && vehicleStructures.Count > 0)
                {
                    await vehicleSqlLiteRepository.SaveAllVehicleStructuresAsync(vehicleStructures);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(tableName);
                }
            }
        }

        public async Task DownloadAllFleetVehicleDefaultsAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetVehicleDefault);
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(tableName);
                var fleetVehicleDefaults = await vehicleHttpRepository.DownloadAllFleetVehicleDefaultsAsync(lastDate);
                if (fleetVehicleDefaults != null && fleetVehicleDefaults.Count > 0)
                {
                    // Unlike the structures save, this one also receives the date that was sent;
                    // the date is advanced only after it returns.
                    await vehicleSqlLiteRepository.SaveAllFleetVehicleDefaultsAsync(fleetVehicleDefaults, lastDate);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(tableName);
                }
            }
        }

        public async Task DownloadAllFleetVehicleDefaultStandardsAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetVehicleDefaultStandard);
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(tableName);
                var fleetVehicleDefaultStandards = await vehicleHttpRepository.DownloadAllFleetVehicleDefaultStandardsAsync(lastDate);
                if (fleetVehicleDefaultStandards != null && fleetVehicleDefaultStandards.Count > 0)
                {
                    // This follows the same date handling as the defaults above, with a table name
                    // of its own, so the two tables advance separately.
                    await vehicleSqlLiteRepository.SaveAllFleetVehicleDefaultStandardsAsync(fleetVehicleDefaultStandards, lastDate);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(tableName);
                }
            }
        }

        public async Task<List<FleetVehicleDefaultStandard>> GetFleetVehicleDefaultStandardsAsync(int fleetVehicleDefaultId)
        {
            return await fleetSqlLiteRepository.GetFleetVehicleDefaultStandardsAsync(fleetVehicleDefaultId);
        }

        public async Task<FleetVehicleDefault> GetFleetVehicleDefaultAsync(int fleetVehicleDefaultId)
        {
            return await fleetSqlLiteRepository.GetFleetVehicleDefaultAsync(fleetVehicleDefaultId);
        }

        public async Task<IEnumerable<FleetVehicleDefault>> GetAllPoliciesByFleet(int fleetId)
        {
            // Policies are read in the signed-in user's language.
            // GetFullPolicyByFleetVehicleDefaultId below does the same.
            return await fleetSqlLiteRepository.GetAllPoliciesByFleet(fleetId, LanguageCode);
        }

        public async Task<bool> CheckForExistingPolicyWithMatchingName(int fleetId, string policyName)
        {
            return await fleetSqlLiteRepository.CheckForExistingPolicyWithMatchingName(fleetId, policyName);
        }

        public async Task<List<int>> GetPolicyIdsWithMatchingDetails(FleetVehicleDefault fleetVehicleDefault)
        {
            return await fleetSqlLiteRepository.GetPolicyIdsWithMatchingDetails(fleetVehicleDefault);
        }

        public async Task<FleetVehicleDefault> GetFullPolicyByFleetVehicleDefaultId(int fleetVehicleDefaultId)
        {
            return await fleetSqlLiteRepository.GetFullPolicyByFleetVehicleDefaultID(fleetVehicleDefaultId, LanguageCode);
        }

        #endregion

        #region New tires and retreads

        public async Task DownloadFleetNewTiresAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetNewTire);
                // This is the per-fleet new tire date. DownloadAllFleetNewTiresAsync keeps no
                // date, so it never changes this point.
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, tableName);
                var fleetNewTires = await fleetHttpRepository.DownloadFleetNewTiresAsync(fleetId, lastDate);
                if (fleetNewTires != null && fleetNewTires.Count > 0)
                {
                    // The fleet id, not the date, goes to the save. Retreads, contacts, target
                    // revenues and per-fleet visits are saved the same way.
                    await fleetSqlLiteRepository.SaveFleetNewTiresAsync(fleetNewTires, fleetId);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, tableName);
                }
            }
        }

        public async Task DownloadAllFleetNewTiresAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // No date is kept; each run fetches everything, and an empty answer keeps what is
                // stored.
                var fleetNewTires = await fleetHttpRepository.DownloadAllFleetNewTiresAsync();
                if (fleetNewTires != null && fleetNewTires.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveAllFleetNewTiresAsync(fleetNewTires);
                }
            }
        }

        public async Task DownloadFleetRetreadsAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetRetread);
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, tableName);
                var fleetRetreads = await fleetHttpRepository.DownloadFleetRetreadsAsync(fleetId, lastDate);
                if (fleetRetreads != null && fleetRetreads.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveFleetRetreadsAsync(fleetRetreads, fleetId);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, tableName);
                }
            }
        }

        public async Task DownloadAllFleetRetreadsAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var fleetRetreads = await fleetHttpRepository.DownloadAllFleetRetreadsAsync();
                if (fleetRetreads != null && fleetRetreads.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveAllFleetRetreadsAsync(fleetRetreads);
                }
            }
        }

        /// <summary>
        /// Overwrites a locally created new tire with the server's copy and points its references
        /// at the server id; false offline, for an unknown id or when the server has no copy.
        /// </summary>
        public async Task<bool> ReplaceLocalFleetNewTire(int fleetNewTireId)
        {
            // The local record is looked up before the network check, so an unknown id returns
            // false without a round trip.
            var localFleetNewTire = await fleetSqlLiteRepository.GetFleetNewTireByIdAsync(fleetNewTireId);
            if (localFleetNewTire != null && await platformService.IsConnectedToNetwork())
            {
                // The whole local record goes to the server. Both the local copy and the server
                // copy then go to the local replace, which moves references from the old id to the
                // server's.
                var serverFleetNewTire = await fleetHttpRepository.ReplaceLocalFleetNewTire(localFleetNewTire);
                return await fleetSqlLiteRepository.ReplaceLocalFleetNewTire(localFleetNewTire, serverFleetNewTire);
            }
            return false;
        }

        /// <summary>
        /// Same as ReplaceLocalFleetNewTire, for a retread.
        /// </summary>
        public async Task<bool> ReplaceLocalFleetRetread(int fleetRetreatId)
        {
            var localFleetRetread = await fleetSqlLiteRepository.GetFleetRetreadByIdAsync(fleetRetreatId);
            if (localFleetRetread != null && await platformService.IsConnectedToNetwork())
            {
                var serverFleetRetread = await fleetHttpRepository.ReplaceLocalFleetRetread(localFleetRetread);
                return await fleetSqlLiteRepository.ReplaceLocalFleetRetread(localFleetRetread, serverFleetRetread);
            }
            return false;
        }

        /// <summary>
        /// The fleet's new tires whose product carries the given company and item code (as read
        /// from an RFID tag); an empty list when there is none.
        /// </summary>
        public async Task<List<FleetNewTire>> GetFleetNewTireFromCompanyItem(string CompanyCode, string ItemCode, int fleetId)
        {
            // All company items are loaded and filtered in memory; a null result counts as none.
            var companyItems = await masterSqlLiteRepository.GetAllNewTireProductCompanyItem() ?? new List<NewTireProductCompanyItem>();
            // Deleted items are skipped, and the codes must match exactly, with case counted, so
            // "AB" does not match "ab". Several items can name different products, so productIds
            // may hold more than one id.
            var productIds = companyItems
                .Where(i => !i.IsDeleted && i.CompanyCode == CompanyCode && i.ItemCode == ItemCode)
                .Select(i => i.NewTireProductId)
                .ToList();

            // Returning early here means the fleet's tires are never loaded when no product
            // matches.
            if (!productIds.Any())
            {
                return new List<FleetNewTire>();
            }

            var fleetNewTires = await fleetSqlLiteRepository.GetFleetNewTiresAsync(fleetId) ?? new List<FleetNewTire>();
            // For example, productIds [5, 9] keeps the fleet's tires whose NewTireProductId is 5
            // or 9. A null list of tires counts as empty.
            return fleetNewTires.Where(t => productIds.Contains(t.NewTireProductId)).ToList();
        }

        #endregion

        #region Contacts, target revenues and visits

        public async Task DownloadFleetContactsAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetContact);
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, tableName);
                // This is the per-fleet contact date, advanced only after the save returns.
                var fleetContacts = await fleetHttpRepository.DownloadFleetContactsAsync(fleetId, lastDate);
                if (fleetContacts != null && fleetContacts.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveFleetContactsAsync(fleetContacts, fleetId);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, tableName);
                }
            }
        }

        public async Task DownloadAllFleetContactsAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var fleetContacts = await fleetHttpRepository.DownloadAllFleetContactsAsync();
                if (fleetContacts != null && fleetContacts.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveAllFleetContactsAsync(fleetContacts);
                }
            }
        }

        public async Task<string> GetFleetContactDepotName(int? fleetContactDepotId)
        {
            // A null depot id and an unknown depot both give an empty string rather than null, so
            // the result can be shown directly.
            if (fleetContactDepotId == null)
            {
                return string.Empty;
            }
            var depot = await fleetSqlLiteRepository.GetDepotAsync(fleetContactDepotId);
            return depot?.Name ?? string.Empty;
        }

        /// <summary>
        /// Uploads the contact and then, when PhotoPath names a file on the device, its photo; the
        /// contact is stored locally with the server's audit values. False offline or when the
        /// server reports an error.
        /// </summary>
        public async Task<bool> UploadFleetContactAsync(FleetContact fleetContact)
        {
            // The contact is checked before the network, so a null contact never costs a network
            // check; both cases return false with nothing saved.
            if (fleetContact == null || !await platformService.IsConnectedToNetwork())
            {
                return false;
            }

            var result = await fleetHttpRepository.UploadFleetContactAsync(fleetContact);
            // A null or failed result returns before any field is changed, so the stored contact
            // keeps its unsent state and is not saved again here.
            if (result == null || result.HasError)
            {
                return false;
            }

            // Only a positive id from the server replaces the contact's id; otherwise the current
            // id stays. For example, an update of contact 15 answered with Id 0 stays 15.
            if (result.Id > 0)
            {
                fleetContact.Id = result.Id;
            }
            fleetContact.LastUpdateBy = result.LastUpdatedBy;
            fleetContact.LastUpdateDateTime = result.LastUpdatedDateTime;
            fleetContact.CreatedBy = result.CreatedBy;
            fleetContact.CreatedDateTime = result.CreatedDateTime;
            // The flag is cleared before the save, so the stored contact no longer counts as
            // holding unsent changes.
            fleetContact.IsUpdated = false;

            if (!string.IsNullOrWhiteSpace(fleetContact.PhotoPath))
            {
                // The id is read after the server id is applied, so the photo is attached to the
                // server's id. It is captured as a string before the lambda.
                var contactId = fleetContact.Id.ToString();
                // A photo failure is tracked inside UploadPhotoFileAsync and does not change the
                // result; the contact is saved either way.
                await UploadPhotoFileAsync(fleetContact.PhotoPath,
                    (stream, name) => fleetHttpRepository.UploadFleetContactPhotoAsync(stream, contactId, name));
            }

            // The method's result is the result of this local save, not of the upload.
            return await fleetSqlLiteRepository.SaveFleetContactAsync(fleetContact);
        }

        /// <summary>
        /// Returns the local path of the contact's photo, refreshed from the server when online
        /// (images/fleetcontacts/{id}.JPG), or an empty string when the contact has no photo. A
        /// photo the server no longer has is deleted locally.
        /// </summary>
        public async Task<string> GetFleetContactPhotoAysnc(int fleetContactId)
        {
            // The folder is opened or created up front, even online, so the fallback at the end
            // can use it.
            var folder = await GetImageFolderAsync(FleetContactPhotosFolderName);
            var fileName = $"{fleetContactId}.JPG";

            if (await platformService.IsConnectedToNetwork())
            {
                // Only the download and write are guarded. A failure in the folder or file
                // look-ups outside this block reaches the caller.
                try
                {
                    var photoBytes = await fleetHttpRepository.GetFleetContactPhoto(fleetContactId);
                    if (photoBytes != null && photoBytes.Length > 0)
                    {
                        // This overwrites {id}.JPG with the server copy and returns its path. It
                        // is the same name the fallback reads and DeleteFleetContactPhotoAsync
                        // removes.
                        return await WriteImageAsync(FleetContactPhotosFolderName, fileName, photoBytes);
                    }

                    // An empty answer is taken as the server having no photo: the local file is
                    // removed and an empty string returned, and the fallback is not reached.
                    await DeleteFleetContactPhotoAsync(fleetContactId);
                    return string.Empty;
                }
                catch (Exception e)
                {
                    // A failed download falls back to the stored photo.
                    analyticsService.TrackError(e);
                }
            }

            // This is reached offline or after a failed download. It returns the last stored copy
            // when one exists.
            if (await folder.CheckExistsAsync(fileName) == ExistenceCheckResult.FileExists)
            {
                return (await folder.GetFileAsync(fileName)).Path;
            }
            return string.Empty;
        }

        /// <summary>
        /// A contact without a PhotoPath has no photo, so no download is tried.
        /// </summary>
        public async Task<string> GetFleetContactPhotoAysnc(int fleetContactId, string PhotoPath)
        {
            if (string.IsNullOrWhiteSpace(PhotoPath))
            {
                return string.Empty;
            }
            return await GetFleetContactPhotoAysnc(fleetContactId);
        }

        /// <summary>
        /// Deletes the contact's stored photo file; true when a file was deleted.
        /// </summary>
        public async Task<bool> DeleteFleetContactPhotoAsync(int fleetContactId)
        {
            var folder = await GetImageFolderAsync(FleetContactPhotosFolderName);
            var fileName = $"{fleetContactId}.JPG";
            // A missing file returns false. Errors from the look-up or the delete are not caught
            // and reach the caller.
            if (await folder.CheckExistsAsync(fileName) == ExistenceCheckResult.FileExists)
            {
                var file = await folder.GetFileAsync(fileName);
                await file.DeleteAsync();
                return true;
            }
            return false;
        }

        public async Task DownloadFleetTargetRevenuesAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetTargetRevenue);
                // This is the per-fleet target revenue date, advanced only after the save returns.
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, tableName);
                var fleetTargetRevenues = await fleetHttpRepository.DownloadFleetTargetRevenuesAsync(fleetId, lastDate);
                if (fleetTargetRevenues != null && fleetTargetRevenues.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveFleetTargetRevenuesAsync(fleetTargetRevenues, fleetId);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, tableName);
                }
            }
        }

        public async Task DownloadFleetVisitsAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetVisit);
                // The table name is shared with DownloadAllFleetVisitsAsync, but this uses the
                // per-fleet date, so the two downloads keep separate points.
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, tableName);
                var fleetVisits = await fleetHttpRepository.DownloadFleetVisitsAsync(fleetId, lastDate);
                if (fleetVisits != null && fleetVisits.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveFleetVisitsAsync(fleetVisits, fleetId);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, tableName);
                }
            }
        }

        /// <summary>
        /// Downloads the visits changed since the last visit download and returns how many were
        /// stored; visits with unsent local edits keep the local copy.
        /// </summary>
        public async Task<int> DownloadAllFleetVisitsAsync()
        {
            var count = 0;
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetVisit);
                // This is the table-wide visit date. It is handed to the save with the rows and
                // advanced after the save, as for fleets.
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByTableName(tableName);
                var fleetVisits = await fleetHttpRepository.DownloadAllFleetVisitsAsync(lastDate);
                if (fleetVisits != null && fleetVisits.Count > 0)
                {
                    count = await fleetSqlLiteRepository.SaveAllFleetVisitsAsync(fleetVisits, lastDate);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByTableName(tableName);
                }
            }
            return count;
        }

        /// <summary>
        /// Overwrites the local visits for the fleet with the server copy; any local change not
        /// yet uploaded is lost. False offline or when the server returns nothing.
        /// </summary>
        public async Task<bool> ReplaceLocalFleetVisitAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var fleetVisit = await fleetHttpRepository.ReplaceLocalFleetVisitAsync(fleetId);
                if (fleetVisit != null)
                {
                    // The server visit and the fleet id both go to the local replace; the bool
                    // returned comes from that replace.
                    return await fleetSqlLiteRepository.ReplaceLocalFleetVisitAsync(fleetVisit, fleetId);
                }
            }
            return false;
        }

        public async Task<List<FleetVisit>> GetMyFleetVisitsAsync(string currUsername)
        {
            return await fleetSqlLiteRepository.GetMyFleetVisitsAsync(currUsername);
        }

        public async Task<int> GetNextNewFleetVisitIdAsync()
        {
            // The repository picks this id, as for new vehicle types; the sync code treats
            // negative ids as records created on the device.
            return await fleetSqlLiteRepository.GetNextNewFleetVisitIdAsync();
        }

        /// <summary>
        /// This delete is local only and nothing is sent to the server. It is used by the up-sync
        /// response and rollback paths.
        /// </summary>
        private async Task<int> DeleteFleetVisitAsync(int fleetVisitId)
        {
            return await fleetSqlLiteRepository.DeleteFleetVisitLocallyAsync(fleetVisitId);
        }

        /// <summary>
        /// Overwrites the fleet's saving projector with the server copy; false offline or when
        /// the server returns nothing.
        /// </summary>
        public async Task<bool> ReplaceLocalFleetSavingProjectorAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var fleetSavingProjector = await fleetHttpRepository.ReplaceLocalFleetSavingProjectorAsync(fleetId);
                if (fleetSavingProjector != null)
                {
                    // The fleet's stored projector rows are deleted first, so the fleet ends with
                    // just the server copy. The delete and the save are separate calls, so a save
                    // that throws leaves the fleet without a projector until the next replace.
                    await fleetSqlLiteRepository.DeleteFleetSavingProjectorAsync(fleetId);
                    return await fleetSqlLiteRepository.SaveFleetSavingProjectorLocallyAsync(fleetSavingProjector);
                }
            }
            return false;
        }

        public async Task DownloadUserProfileUserNotifyByUserId()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var userProfileUserNotify = await fleetHttpRepository.DownloadUserProfileUserNotifyByUserId();
                // Only null is skipped.
                if (userProfileUserNotify != null)
                {
                    await fleetSqlLiteRepository.SaveUserProfileUserNotifyByUserId(userProfileUserNotify);
                }
            }
        }

        #endregion

        #region Account managers, permissions and tracked tire statuses

        public async Task DownloadFleetAccountManagersByUserFavouriteAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var fleetAccountManagers = await fleetHttpRepository.DownloadFleetAccountManagersByUserFavouriteAsync();
                // No date is kept for the favourites download; each run fetches the full list.
                if (fleetAccountManagers != null && fleetAccountManagers.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveFleetAccountManagersAsync(fleetAccountManagers);
                }
            }
        }

        public async Task DownloadFleetAccountManagersAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetAccountManager);
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, tableName);
                var fleetAccountManagers = await fleetHttpRepository.DownloadFleetAccountManagersAsync(fleetId, lastDate);
                if (fleetAccountManagers != null && fleetAccountManagers.Count > 0)
                {
                    // This uses the same save as the favourites download; only this per-fleet
                    // version reads and advances a date.
                    await fleetSqlLiteRepository.SaveFleetAccountManagersAsync(fleetAccountManagers);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, tableName);
                }
            }
        }

        public async Task<bool> IsAccountManager(int fleetId, Guid userId)
        {
            return await fleetSqlLiteRepository.IsAccountManager(fleetId, userId);
        }

        public async Task DownloadFleetPermissionSettingsByUserFavouriteAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var permissionSettings = await fleetHttpRepository.GetFleetPermissionSettingsByUserFavouriteAsync();
                // No date is kept here, unlike DownloadFleetPermissionSettingsbyFleetIdAsync
                // below, which tracks one per fleet.
                if (permissionSettings != null && permissionSettings.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveFleetPermissionSettingsAsync(permissionSettings);
                }
            }
        }

        public async Task DownloadFleetPermissionSettingsbyFleetIdAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.FleetPermissionSetting);
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, tableName);
                var permissionSettings = await fleetHttpRepository.GetFleetPermissionSettingsbyFleetIdAsync(fleetId, lastDate);
                if (permissionSettings != null && permissionSettings.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveFleetPermissionSettingsAsync(permissionSettings);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, tableName);
                }
            }
        }

        public async Task<FleetPermissionSetting> GetFleetPermissionSettingAsync(int fleetId, string featureKey)
        {
            return await fleetSqlLiteRepository.GetFleetPermissionSettingAsync(fleetId, featureKey);
        }

        public async Task DownloadFleetTrackedTireStatusesByFleetIdAsync(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var statuses = await fleetHttpRepository.DownloadFleetTrackedTireStatusesByFleetIdAsync(fleetId);
                // Only null is skipped; an empty list still goes to the save for this fleet.
                if (statuses != null)
                {
                    await fleetSqlLiteRepository.SaveFleetTrackedTireStatusesAsync(fleetId, statuses);
                }
            }
        }

        /// <summary>
        /// The tracked tire statuses the fleet uses, in stored order.
        /// </summary>
        public async Task<List<TrackedTireStatus>> GetTrackedTireStatusesByFleetIdAsync(int fleetId)
        {
            // Null from the repository gives an empty list. Each row is reduced to its enum value,
            // and duplicates are kept.
            var statuses = await fleetSqlLiteRepository.GetFleetTrackedTireStatusesAsync(fleetId) ?? new List<FleetTrackedTireStatus>();
            return statuses.Select(s => s.TrackedTireStatusEnum).ToList();
        }

        #endregion

        #region Tirematics, inspection info and odometer readings

        public async Task DownloadFleetDepotSolutionsByUserFavourite()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // The network is checked here before the tirematics service is called, so offline
                // the service is not called at all.
                await tirematicsService.DownloadFleetDepotSolutionsByUserFavourite();
            }
        }

        public async Task DownloadTirematicsSensorsByUserFavourite()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                await tirematicsService.DownloadTirematicsSensorsByUserFavourite();
            }
        }

        /// <summary>
        /// Downloads the sensor position mappings of the user's company; mappings with unsent local
        /// edits keep the local copy.
        /// </summary>
        public async Task DownloadAllTirematicsSensorPositionMappingAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // CurrentUser is read without a null check, so this needs a signed-in user. Inside
                // DownloadAll, a throw here fails the whole run once the others have ended.
                var mappings = await vehicleHttpRepository.DownloadAllTirematicsSensorPositionMappingAsync(accountService.CurrentUser.CompanyId);
                if (mappings != null && mappings.Count > 0)
                {
                    await vehicleSqlLiteRepository.SaveAllTirematicsSensorPositionMappingAsync(mappings);
                }
            }
        }

        /// <summary>
        /// Downloads the latest untracked inspection info of every vehicle the user can see.
        /// </summary>
        public async Task DownloadAllInspectionInfoAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var inspectionInfos = await untrackedInspectionServiceHttpRepository.GetAllInspectionsInfos();
                // Only null is skipped.
                if (inspectionInfos != null)
                {
                    await untrackedInspectionSqlLiteRepository.InsertUntrackedInspectionInfos(inspectionInfos);
                }
            }
        }

        /// <summary>
        /// Downloads the odometer readings of the user's favourite fleets; readings with unsent
        /// local edits keep the local copy.
        /// </summary>
        public async Task DownloadAllOdometerReadingByUserFavouriteAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var odometerReadings = await trackedTireHttpRepository.GetAllOdometerReadingsByUserFavourite();
                if (odometerReadings != null && odometerReadings.Any())
                {
                    // These are the ids of readings edited on the device but not yet uploaded; a
                    // null read counts as none.
                    var locallyModifiedIds = (await trackedTireSqlLiteRepository.GetLocalUpdatedOdometerReading() ?? new List<OdometerReading>())
                        .Select(x => x.Id)
                        .ToList();
                    // The server copies of those readings are dropped before the insert, so local
                    // edits are kept. For example, local edits to ids 3 and 8 remove readings 3
                    // and 8 from the download. RemoveAll changes the downloaded list in place.
                    odometerReadings.RemoveAll(x => locallyModifiedIds.Contains(x.Id));
                    await trackedTireSqlLiteRepository.InsertAllNoDeleteOdometerReading(odometerReadings);
                }
            }
        }

        #endregion

        #region Performance tracking

        public async Task<PerformanceTrackingInspection> GetPerformanceTrackingInspectionByUntrackedInspectionDetailId(int untrackedInspectionDetailId)
        {
            return await fleetSqlLiteRepository.GetPerformanceTrackingInspectionByUntrackedVehicleInspectionDetailId(untrackedInspectionDetailId);
        }

        /// <summary>
        /// Replaces all stored performance tracking inspections with those of the user's
        /// favourites, then fetches the untracked inspection details they refer to.
        /// </summary>
        public async Task DownloadPerformanceTrackingInspectionsByUserFavourite()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var inspections = await fleetHttpRepository.GetPerformanceTrackingInspectionsByUserFavourite();
                if (inspections != null)
                {
                    // The flag is true here and false in
                    // DownloadPerformanceTrackingInspectionsByFleet; that is the difference
                    // between replacing all stored inspections and adding to them.
                    await fleetSqlLiteRepository.SavePerformanceTrackingInspections(inspections, true);
                }
                // This runs even when no inspections came back, and only after they have been
                // saved. The called method checks the network again on its own.
                await GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByUserFavourite();
            }
        }

        /// <summary>
        /// Adds the fleet's performance tracking inspections to the stored ones, then fetches the
        /// untracked inspection details they refer to.
        /// </summary>
        public async Task DownloadPerformanceTrackingInspectionsByFleet(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var inspections = await fleetHttpRepository.GetPerformanceTrackingInspectionsByFleetId(fleetId);
                if (inspections != null)
                {
                    await fleetSqlLiteRepository.SavePerformanceTrackingInspections(inspections, false);
                }
                await GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByFleetId(fleetId);
            }
        }

        public async Task GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByFleetId(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var details = await fleetHttpRepository.GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByFleetId(fleetId);
                // Null or empty lists are skipped.
                if (details != null && details.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspections(details);
                }
            }
        }

        public async Task GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByUserFavourite()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var details = await fleetHttpRepository.GetUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspectionsByUserFavourite();
                if (details != null && details.Count > 0)
                {
                    await fleetSqlLiteRepository.SaveUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspections(details);
                }
            }
        }

        public async Task DownloadPerformanceTrackingTiresByCompany()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tires = await fleetHttpRepository.DownloadPerformanceTrackingTireByCompany();
                if (tires != null)
                {
                    // The company-wide download passes true and saves even an empty list.
                    // DownloadPerformanceTrackingTiresByFleet passes false and skips empty lists.
                    await fleetSqlLiteRepository.SavePerformanceTrackingTires(tires, true);
                }
            }
        }

        public async Task DownloadPerformanceTrackingTiresByFleet(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var tableName = Constants.GetTableName(Constants.TableName.PerformanceTrackingTire);
                // This is the only performance tracking download that reads and advances a
                // per-fleet date.
                var lastDate = await incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, tableName);
                var tires = await fleetHttpRepository.DownloadPerformanceTrackingTireByFleet(fleetId, lastDate);
                if (tires != null && tires.Count > 0)
                {
                    await fleetSqlLiteRepository.SavePerformanceTrackingTires(tires, false);
                    await incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, tableName);
                }
            }
        }

        public async Task DownloadPerformanceTrackingOdometerReadingsByCompany()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var odometerReadings = await fleetHttpRepository.DownloadPerformanceTrackingOdometerReadingByCompany();
                if (odometerReadings != null)
                {
                    // Odometer readings follow the same split as tires: company-wide passes true,
                    // and the per-fleet download passes false.
                    await fleetSqlLiteRepository.SavePerformanceTrackingOdometerReadings(odometerReadings, true);
                }
            }
        }

        public async Task DownloadPerformanceTrackingOdometerReadingsByFleet(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var odometerReadings = await fleetHttpRepository.DownloadPerformanceTrackingOdometerReadingByFleet(fleetId);
                if (odometerReadings != null && odometerReadings.Count > 0)
                {
                    await fleetSqlLiteRepository.SavePerformanceTrackingOdometerReadings(odometerReadings, false);
                }
            }
        }

        public async Task DownloadPerformanceTrackingHistoryByFleet(int fleetId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var history = await fleetHttpRepository.DownloadPerformanceTrackingHistoryByFleet(fleetId);
                if (history != null && history.Count > 0)
                {
                    await fleetSqlLiteRepository.SavePerformanceTrackingHistory(history);
                }
            }
        }

        public async Task DownloadPerformanceTrackingHistoryByUserFavorite()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // The answer is copied to a List so its Count can be checked and it can be handed
                // to the save; a null answer stays null through ?..
                var history = (await fleetHttpRepository.DownloadPerformanceTrackingHistoryByUserFavorite())?.ToList();
                if (history != null && history.Count > 0)
                {
                    await fleetSqlLiteRepository.SavePerformanceTrackingHistory(history);
                }
            }
        }

        #endregion

        #region Test instructions

        public async Task<List<Fleet>> GetFleetsByTestInstructionId(int testInstructionId)
        {
            return await fleetSqlLiteRepository.GetFleetsByTestInstructionId(testInstructionId);
        }

        /// <summary>
        /// Stores the fleets of a test instruction and returns how many were saved.
        /// </summary>
        public async Task<int> DownloadFleetsByTestInstructionIdAsync(int testInstructionId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var fleets = await testInstructionHttpRepository.DownloadAllFleetsByTestIinstructionIdAsync(testInstructionId);
                if (fleets != null && fleets.Count > 0)
                {
                    // SaveFleetsAsync is used here rather than SaveAllFleetsAsync, and the fleet
                    // date is left alone, so these fleets do not move the incremental download
                    // point.
                    return await fleetSqlLiteRepository.SaveFleetsAsync(fleets);
                }
            }
            return 0;
        }

        public async Task DownloadAllFleetVehicleLayoutsByTestInstructionIdAsync(int testInstructionId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var fleetVehicleLayouts = await testInstructionHttpRepository.DownloadAllFleetVehicleLayoutsByTestInstructionIdAsync(testInstructionId);
                if (fleetVehicleLayouts != null && fleetVehicleLayouts.Count > 0)
                {
                    // Null is passed where the per-fleet layout download passes its last date.
                    await fleetSqlLiteRepository.SaveFleetVehicleLayoutsAsync(fleetVehicleLayouts, null);
                }
            }
        }

        public async Task DownloadFleetDepotsByTestInstructionIdAsync(int testInstructionId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var depots = await testInstructionHttpRepository.DownloadAllDepotsByTestIinstructionIdAsync(testInstructionId);
                if (depots != null && depots.Count > 0)
                {
                    // SaveDepots is used here, not SaveDepotsAsync or SaveAllDepotsAsync, and no
                    // date is advanced.
                    await fleetSqlLiteRepository.SaveDepots(depots);
                }
            }
        }

        #endregion

        #region Sync up

        /// <summary>
        /// True while any fleet, depot, new tire, retread, visit, vehicle type or pending product
        /// holds local changes that have not been uploaded.
        /// </summary>
        public async Task<bool> IsSyncUpRequiredAsync()
        {
            return await fleetSqlLiteRepository.IsSyncUpRequiredAsync();
        }

        /// <summary>
        /// Uploads every locally changed fleet record one by one (a visit through the save the
        /// screens use) and returns the results of the uploads that failed. A record that fails
        /// keeps its IsUpdated flag and is sent again next time.
        /// </summary>
        public async Task<List<Result>> DoSyncUpAsync()
        {
            // Offline, the list comes back empty, exactly as when every upload succeeded, so
            // callers can't tell the two apart from the result.
            var unsuccessfulResults = new List<Result>();
            if (!await platformService.IsConnectedToNetwork())
            {
                return unsuccessfulResults;
            }

            // Record types go up in a fixed order, and each upload is awaited before the next:
            // fleets, depots, vehicle types, new tires, retreads, visits, then pending products.
            foreach (var fleet in await fleetSqlLiteRepository.GetUpdatedFleetRecords() ?? new List<Fleet>())
            {
                await CollectFailure(unsuccessfulResults, () => fleetHttpRepository.UploadFleetAsync(fleet), async result =>
                {
                    // A negative id marks a fleet created on the device. Its temporary row is
                    // deleted and the fleet is saved again under the server id, so -3 answered
                    // with 120 ends as fleet 120.
                    if (fleet.Id < 0)
                    {
                        await fleetSqlLiteRepository.DeleteFleetAsync(fleet.Id);
                        fleet.Id = result.Id;
                    }
                    SetAudit(fleet, result);
                    // The flag is cleared before the save, so the fleet no longer appears among
                    // the updated records on the next sync.
                    fleet.IsUpdated = false;
                    await fleetSqlLiteRepository.SaveFleetLocallyAsync(fleet);
                });
            }

            foreach (var depot in await fleetSqlLiteRepository.GetUpdatedDepotRecords() ?? new List<Depot>())
            {
                await CollectFailure(unsuccessfulResults, () => fleetHttpRepository.UploadFleetDepotAsync(depot), async result =>
                {
                    if (depot.Id < 0)
                    {
                        // References are moved from the temporary id to the server id before the
                        // temporary row is deleted, while that row still exists.
                        await fleetSqlLiteRepository.ReplaceNewWithActualFleetDepotAsync(depot.Id, result.Id);
                        await fleetSqlLiteRepository.DeleteFleetDepotAsync(depot.Id);
                        depot.Id = result.Id;
                    }
                    // For depots only the id changes; the audit values and IsUpdated are saved as
                    // they are.
                    await fleetSqlLiteRepository.SaveFleetDepotLocallyAsync(depot);
                });
            }

            foreach (var fleetVehicleType in await fleetSqlLiteRepository.GetUpdatedFleetVehicleType() ?? new List<FleetVehicleType>())
            {
                await CollectFailure(unsuccessfulResults, () => fleetHttpRepository.UploadFleetVehicleAsync(fleetVehicleType), async result =>
                {
                    if (fleetVehicleType.Id < 0)
                    {
                        // References are moved before the temporary row is deleted, as for depots.
                        // The server's audit values and a cleared flag are then saved.
                        await fleetSqlLiteRepository.ReplaceNewWithActualFleetVehicleTypeIdAsync(fleetVehicleType.Id, result.Id);
                        await fleetSqlLiteRepository.DeleteFleetVehicleAsync(fleetVehicleType.Id);
                        fleetVehicleType.Id = result.Id;
                    }
                    fleetVehicleType.LastUpdateBy = result.LastUpdatedBy;
                    fleetVehicleType.LastUpdateDateTime = result.LastUpdatedDateTime;
                    fleetVehicleType.CreatedBy = result.CreatedBy;
                    fleetVehicleType.CreatedDateTime = result.CreatedDateTime;
                    fleetVehicleType.IsUpdated = false;
                    await fleetSqlLiteRepository.SaveFleetVehicleLocallyAsync(fleetVehicleType);
                });
            }

            // New tires and retreads follow the vehicle-type steps: move references, delete the
            // temporary row, take the server id and audit values, clear IsUpdated, save.
            foreach (var fleetNewTire in await fleetSqlLiteRepository.GetUpdatedFleetNewTireRecords() ?? new List<FleetNewTire>())
            {
                await CollectFailure(unsuccessfulResults, () => fleetHttpRepository.UploadFleetNewTireAsync(fleetNewTire), async result =>
                {
                    if (fleetNewTire.Id < 0)
                    {
                        await fleetSqlLiteRepository.ReplaceNewWithActualFleetNewTireAsync(fleetNewTire.Id, result.Id);
                        await fleetSqlLiteRepository.DeleteFleetNewTireAsync(fleetNewTire.Id);
                        fleetNewTire.Id = result.Id;
                    }
                    fleetNewTire.LastUpdateBy = result.LastUpdatedBy;
                    fleetNewTire.LastUpdateDateTime = result.LastUpdatedDateTime;
                    fleetNewTire.CreatedBy = result.CreatedBy;
                    fleetNewTire.CreatedDateTime = result.CreatedDateTime;
                    fleetNewTire.IsUpdated = false;
                    await fleetSqlLiteRepository.SaveFleetNewTireLocallyAsync(fleetNewTire);
                });
            }

            foreach (var fleetRetread in await fleetSqlLiteRepository.GetUpdatedFleetRetreadRecords() ?? new List<FleetRetread>())
            {
                await CollectFailure(unsuccessfulResults, () => fleetHttpRepository.UploadFleetRetreadAsync(fleetRetread), async result =>
                {
                    if (fleetRetread.Id < 0)
                    {
                        await fleetSqlLiteRepository.ReplaceNewWithActualFleetRetread(fleetRetread.Id, result.Id);
                        await fleetSqlLiteRepository.DeleteFleetRetreadAsync(fleetRetread.Id);
                        fleetRetread.Id = result.Id;
                    }
                    fleetRetread.LastUpdateBy = result.LastUpdatedBy;
                    fleetRetread.LastUpdateDateTime = result.LastUpdatedDateTime;
                    fleetRetread.CreatedBy = result.CreatedBy;
                    fleetRetread.CreatedDateTime = result.CreatedDateTime;
                    fleetRetread.IsUpdated = false;
                    await fleetSqlLiteRepository.SaveFleetRetreadLocallyAsync(fleetRetread);
                });
            }

            foreach (var fleetVisit in await fleetSqlLiteRepository.GetUpdatedFleetVisitRecords() ?? new List<FleetVisit>())
            {
                // The visit goes through the screen's save, which hands back only whether it
                // worked, so a failed visit is reported by its id.
                if (!await SaveFleetVisitAsync(fleetVisit))
                {
                    // The id reported is the visit's id at the time of the call, which can still
                    // be a temporary negative one.
                    unsuccessfulResults.Add(new Result { HasError = true, Id = fleetVisit.Id });
                }
            }

            foreach (var newTireProductPending in await fleetSqlLiteRepository.GetUpdatedNewTireProductpendingRecords() ?? new List<NewTireProductpending>())
            {
                // The photo is looked up before the upload, while the record still carries its
                // local id.
                var photo = await fleetSqlLiteRepository.GetPhotoForNewTireProductPending(newTireProductPending);
                await CollectFailure(unsuccessfulResults, () => fleetHttpRepository.UploadNewTireProductPendingAsync(newTireProductPending), async result =>
                {
                    if (newTireProductPending.Id < 0)
                    {
                        await fleetSqlLiteRepository.ReplaceNewWithActualNewTireProductPeindingAsync(newTireProductPending.Id, result.Id);
                        await fleetSqlLiteRepository.DeleteNewTireProductPedningLocallyAsync(newTireProductPending.Id);
                        newTireProductPending.Id = result.Id;
                    }
                    // Pending products take only the server id and the cleared flag; no audit
                    // values are copied.
                    newTireProductPending.IsUpdated = false;
                    await fleetSqlLiteRepository.SaveNewTireProductPendingLocallyAsync(newTireProductPending);
                    // The photo goes up only after the record is saved under its server id, so it
                    // is attached to that id. The local photo row is removed right after the
                    // upload call, whatever its outcome.
                    if (photo != null)
                    {
                        await UploadNewTireProductPendingPhoto(photo.ImagePath, newTireProductPending.Id);
                        await fleetSqlLiteRepository.DeleteLocalProductPendingPhoto(photo);
                    }
                });
            }

            foreach (var retreadProductPending in await fleetSqlLiteRepository.GetUpdatedRetreadProductPending() ?? new List<RetreadProductPending>())
            {
                // These are the same steps as for a new tire product pending: the photo is found
                // first, and after success it is uploaded and its local row removed.
                var photo = await fleetSqlLiteRepository.GetPhotoForRetreadProductPending(retreadProductPending);
                await CollectFailure(unsuccessfulResults, () => fleetHttpRepository.UploadRetreadProductPendingAsync(retreadProductPending), async result =>
                {
                    if (retreadProductPending.Id < 0)
                    {
                        await fleetSqlLiteRepository.ReplaceNewWithActualRetreadProductPendingAsync(retreadProductPending.Id, result.Id);
                        await fleetSqlLiteRepository.DeleteRetreadProductPendingLocallyAsync(retreadProductPending.Id);
                        retreadProductPending.Id = result.Id;
                    }
                    retreadProductPending.IsUpdated = false;
                    await fleetSqlLiteRepository.SaveRetreadProductPendingLocallyAsync(retreadProductPending);
                    if (photo != null)
                    {
                        await UploadRetreadProductPendingPhoto(photo.ImagePath, retreadProductPending.Id);
                        await fleetSqlLiteRepository.DeleteLocalProductPendingPhoto(photo);
                    }
                });
            }

            return unsuccessfulResults;
        }

        /// <summary>
        /// Runs one upload; a missing or failed result is added to failures, a successful one is
        /// handed to onSuccess.
        /// </summary>
        private static async Task CollectFailure(List<Result> failures, Func<Task<Result>> upload, Func<Result, Task> onSuccess)
        {
            // An exception from upload or onSuccess is not caught here. It ends DoSyncUpAsync and
            // leaves later records unsent until the next run.
            var result = await upload();
            if (result != null && !result.HasError)
            {
                await onSuccess(result);
            }
            else
            {
                // A null result is added as a null entry, so code reading the failures list has to
                // allow for nulls.
                failures.Add(result);
            }
        }

        /// <summary>
        /// Copies the server's four audit values. It is used only for fleets; the other record
        /// types copy them inline.
        /// </summary>
        private static void SetAudit(Fleet fleet, Result result)
        {
            fleet.LastUpdateBy = result.LastUpdatedBy;
            fleet.LastUpdateDateTime = result.LastUpdatedDateTime;
            fleet.CreatedBy = result.CreatedBy;
            fleet.CreatedDateTime = result.CreatedDateTime;
        }

        /// <summary>
        /// Puts every locally changed fleet record on the up-sync bundle; a list with nothing in
        /// it is left null. Local rows are changed only once the server has answered.
        /// </summary>
        public async Task SetUpdatedFleetsandFleetData(UpSyncModel upSyncModel)
        {
            // With no bundle, nothing is read or changed.
            if (upSyncModel == null)
            {
                return;
            }

            // An existing FleetProfileSyncModel is reused and only these eight lists are
            // overwritten, so any other data already on it is kept.
            var model = upSyncModel.FleetProfileSyncModel ?? new FleetProfileSyncModel();
            // No flags are cleared here. The records stay flagged until DoProcessUpSyncResponse or
            // ProcessUpSyncFailed runs.
            model.Fleets = NullIfEmpty(await fleetSqlLiteRepository.GetUpdatedFleetRecords());
            model.Depots = NullIfEmpty(await fleetSqlLiteRepository.GetUpdatedDepotRecords());
            model.FleetNewTires = NullIfEmpty(await fleetSqlLiteRepository.GetUpdatedFleetNewTireRecords());
            model.FleetRetreads = NullIfEmpty(await fleetSqlLiteRepository.GetUpdatedFleetRetreadRecords());
            model.FleetVehicles = NullIfEmpty(await fleetSqlLiteRepository.GetUpdatedFleetVehicleType());
            model.FleetVisits = NullIfEmpty(await fleetSqlLiteRepository.GetUpdatedFleetVisitRecords());
            model.NewTireProductPendings = NullIfEmpty(await fleetSqlLiteRepository.GetUpdatedNewTireProductpendingRecords());
            model.RetreadProductPendings = NullIfEmpty(await fleetSqlLiteRepository.GetUpdatedRetreadProductPending());

            // Only visits get their dates as strings, built by UtcDateForIncrementalSync; the
            // DateTime fields stay as they are.
            if (model.FleetVisits != null)
            {
                foreach (var fleetVisit in model.FleetVisits)
                {
                    fleetVisit.LastUpdateString = UtcDateForIncrementalSync.ToDateString(fleetVisit.LastUpdateDateTime);
                    fleetVisit.VisitDateTimeString = UtcDateForIncrementalSync.ToDateString(fleetVisit.VisitDateTime);
                    // A null Deadline leaves DeadlineDateTimeString as it was.
                    if (fleetVisit.Deadline != null)
                    {
                        fleetVisit.DeadlineDateTimeString = UtcDateForIncrementalSync.ToDateString((DateTime)fleetVisit.Deadline);
                    }
                }
            }

            // The model is assigned back so a newly created one reaches the bundle.
            upSyncModel.FleetProfileSyncModel = model;
        }

        private static List<T> NullIfEmpty<T>(List<T> items)
        {
            // For example, an empty list becomes null and a list of two comes back as it is.
            return items != null && items.Count > 0 ? items : null;
        }

        /// <summary>
        /// Applies the server's answer to an upload: for each record the server accepted, the
        /// local row (LocalRecordId) is replaced by the server copy, with references to a
        /// temporary negative id moved to the server id. Rejected records stay flagged and are sent
        /// again.
        /// </summary>
        public async Task DoProcessUpSyncResponse(FleetProfileSyncResponseModel fleetProfileSyncModel)
        {
            if (fleetProfileSyncModel == null)
            {
                return;
            }

            // Only successful responses that carry a record are applied. The rest are skipped, and
            // their local rows keep IsUpdated.
            foreach (var response in (fleetProfileSyncModel.ResponseFleets ?? new List<FleetResponseModel>()).Where(r => r.IsSuccess && r.Fleet != null))
            {
                // A differing id means the record was created on the device, so the temporary row
                // is deleted before the server copy is saved. Local -5 answered as 77 deletes -5
                // and saves 77; an equal id is simply overwritten.
                if (response.LocalRecordId != response.Fleet.Id)
                {
                    await fleetSqlLiteRepository.DeleteFleetAsync(response.LocalRecordId);
                }
                response.Fleet.IsUpdated = false;
                await fleetSqlLiteRepository.SaveFleetLocallyAsync(response.Fleet);
            }

            foreach (var response in (fleetProfileSyncModel.ResponseDepots ?? new List<FleetDepotResponseModel>()).Where(r => r.IsSuccess && r.Depot != null))
            {
                if (response.LocalRecordId != response.Depot.Id)
                {
                    // References move from the temporary id before it is deleted, as in
                    // DoSyncUpAsync.
                    await fleetSqlLiteRepository.ReplaceNewWithActualFleetDepotAsync(response.LocalRecordId, response.Depot.Id);
                    await fleetSqlLiteRepository.DeleteFleetDepotAsync(response.LocalRecordId);
                }
                // The depot is saved exactly as the server sent it; IsUpdated is not set here.
                await fleetSqlLiteRepository.SaveFleetDepotLocallyAsync(response.Depot);
            }

            foreach (var response in (fleetProfileSyncModel.ResponseFleetVehicles ?? new List<FleetVehicleResponseModel>()).Where(r => r.IsSuccess && r.FleetVehicle != null))
            {
                if (response.LocalRecordId != response.FleetVehicle.Id)
                {
                    await fleetSqlLiteRepository.ReplaceNewWithActualFleetVehicleTypeIdAsync(response.LocalRecordId, response.FleetVehicle.Id);
                    await fleetSqlLiteRepository.DeleteFleetVehicleAsync(response.LocalRecordId);
                }
                response.FleetVehicle.IsUpdated = false;
                await fleetSqlLiteRepository.SaveFleetVehicleLocallyAsync(response.FleetVehicle);
            }

            foreach (var response in (fleetProfileSyncModel.ResponseFleetNewTires ?? new List<FleetNewTireResponseModel>()).Where(r => r.IsSuccess && r.FleetNewTire != null))
            {
                if (response.LocalRecordId != response.FleetNewTire.Id)
                {
                    await fleetSqlLiteRepository.ReplaceNewWithActualFleetNewTireAsync(response.LocalRecordId, response.FleetNewTire.Id);
                    await fleetSqlLiteRepository.DeleteFleetNewTireAsync(response.LocalRecordId);
                }
                response.FleetNewTire.IsUpdated = false;
                await fleetSqlLiteRepository.SaveFleetNewTireLocallyAsync(response.FleetNewTire);
            }

            foreach (var response in (fleetProfileSyncModel.ResponseFleetRetreads ?? new List<FleetRetreadResponseModel>()).Where(r => r.IsSuccess && r.FleeRetread != null))
            {
                if (response.LocalRecordId != response.FleeRetread.Id)
                {
                    await fleetSqlLiteRepository.ReplaceNewWithActualFleetRetread(response.LocalRecordId, response.FleeRetread.Id);
                    await fleetSqlLiteRepository.DeleteFleetRetreadAsync(response.LocalRecordId);
                }
                response.FleeRetread.IsUpdated = false;
                await fleetSqlLiteRepository.SaveFleetRetreadLocallyAsync(response.FleeRetread);
            }

            foreach (var response in (fleetProfileSyncModel.ResponseFleetVisits ?? new List<FleetVisitResponseModel>()).Where(r => r.IsSuccess && r.FleetVisit != null))
            {
                if (response.LocalRecordId != response.FleetVisit.Id)
                {
                    // Visits are removed through DeleteFleetVisitAsync, the local-only delete
                    // helper.
                    await DeleteFleetVisitAsync(response.LocalRecordId);
                }
                response.FleetVisit.IsUpdated = false;
                await fleetSqlLiteRepository.SaveFleetVisitLocallyAsync(response.FleetVisit);
            }

            foreach (var response in (fleetProfileSyncModel.ResponseProductPendings ?? new List<NewTireProductPendingResponse>()).Where(r => r.IsSuccess && r.NewTireProductPending != null))
            {
                if (response.LocalRecordId != response.NewTireProductPending.Id)
                {
                    // References move to the server id before the temporary row is deleted; the
                    // retread pendings below do the same.
                    await fleetSqlLiteRepository.ReplaceNewWithActualNewTireProductPeindingAsync(response.LocalRecordId, response.NewTireProductPending.Id);
                    await fleetSqlLiteRepository.DeleteNewTireProductPedningLocallyAsync(response.LocalRecordId);
                }
                response.NewTireProductPending.IsUpdated = false;
                await fleetSqlLiteRepository.SaveNewTireProductPendingLocallyAsync(response.NewTireProductPending);
            }

            foreach (var response in (fleetProfileSyncModel.ResponseRetreadPendings ?? new List<RetreadProductPendingResponse>()).Where(r => r.IsSuccess && r.RetreadProductPending != null))
            {
                if (response.LocalRecordId != response.RetreadProductPending.Id)
                {
                    await fleetSqlLiteRepository.ReplaceNewWithActualRetreadProductPendingAsync(response.LocalRecordId, response.RetreadProductPending.Id);
                    await fleetSqlLiteRepository.DeleteRetreadProductPendingLocallyAsync(response.LocalRecordId);
                }
                response.RetreadProductPending.IsUpdated = false;
                await fleetSqlLiteRepository.SaveRetreadProductPendingLocallyAsync(response.RetreadProductPending);
            }
        }

        /// <summary>
        /// Rolls back after a failed upload, as the other services do: records created on the
        /// device (negative id) are deleted, existing ones have their IsUpdated flag cleared so
        /// they are not sent again.
        /// </summary>
        public async Task ProcessUpSyncFailed(FleetProfileSyncModel fleetProfileSyncModel)
        {
            if (fleetProfileSyncModel == null)
            {
                return;
            }

            // A fleet created on the device is deleted outright, along with its edits. An existing
            // fleet is saved with its flag cleared, so its local edits are kept on the device but
            // not sent again.
            foreach (var fleet in fleetProfileSyncModel.Fleets ?? new List<Fleet>())
            {
                if (fleet.Id < 0) { await fleetSqlLiteRepository.DeleteFleetAsync(fleet.Id); }
                else { fleet.IsUpdated = false; await fleetSqlLiteRepository.SaveFleetLocallyAsync(fleet); }
            }

            foreach (var depot in fleetProfileSyncModel.Depots ?? new List<Depot>())
            {
                // A depot is pending only while its id is negative, so there is no flag to clear.
                if (depot.Id < 0) { await fleetSqlLiteRepository.DeleteFleetDepotAsync(depot.Id); }
            }

            foreach (var fleetVehicleType in fleetProfileSyncModel.FleetVehicles ?? new List<FleetVehicleType>())
            {
                // Vehicle types, new tires, retreads, visits and pending products follow the same
                // rule as fleets: delete when negative, otherwise clear the flag and save.
                if (fleetVehicleType.Id < 0) { await fleetSqlLiteRepository.DeleteFleetVehicleAsync(fleetVehicleType.Id); }
                else { fleetVehicleType.IsUpdated = false; await fleetSqlLiteRepository.SaveFleetVehicleLocallyAsync(fleetVehicleType); }
            }

            foreach (var fleetNewTire in fleetProfileSyncModel.FleetNewTires ?? new List<FleetNewTire>())
            {
                if (fleetNewTire.Id < 0) { await fleetSqlLiteRepository.DeleteFleetNewTireAsync(fleetNewTire.Id); }
                else { fleetNewTire.IsUpdated = false; await fleetSqlLiteRepository.SaveFleetNewTireLocallyAsync(fleetNewTire); }
            }

            foreach (var fleetRetread in fleetProfileSyncModel.FleetRetreads ?? new List<FleetRetread>())
            {
                if (fleetRetread.Id < 0) { await fleetSqlLiteRepository.DeleteFleetRetreadAsync(fleetRetread.Id); }
                else { fleetRetread.IsUpdated = false; await fleetSqlLiteRepository.SaveFleetRetreadLocallyAsync(fleetRetread); }
            }

            foreach (var fleetVisit in fleetProfileSyncModel.FleetVisits ?? new List<FleetVisit>())
            {
                // Visits are removed through the local-only delete helper, as when a response is
                // applied.
                if (fleetVisit.Id < 0) { await DeleteFleetVisitAsync(fleetVisit.Id); }
                else { fleetVisit.IsUpdated = false; await fleetSqlLiteRepository.SaveFleetVisitLocallyAsync(fleetVisit); }
            }

            foreach (var newTireProductPending in fleetProfileSyncModel.NewTireProductPendings ?? new List<NewTireProductpending>())
            {
                if (newTireProductPending.Id < 0) { await fleetSqlLiteRepository.DeleteNewTireProductPedningLocallyAsync(newTireProductPending.Id); }
                else { newTireProductPending.IsUpdated = false; await fleetSqlLiteRepository.SaveNewTireProductPendingLocallyAsync(newTireProductPending); }
            }

            foreach (var retreadProductPending in fleetProfileSyncModel.RetreadProductPendings ?? new List<RetreadProductPending>())
            {
                if (retreadProductPending.Id < 0) { await fleetSqlLiteRepository.DeleteRetreadProductPendingLocallyAsync(retreadProductPending.Id); }
                else { retreadProductPending.IsUpdated = false; await fleetSqlLiteRepository.SaveRetreadProductPendingLocallyAsync(retreadProductPending); }
            }
        }

        #endregion
    }
}
