/*
 * Manages vehicle inspections recorded on the device without tracking, mostly by passing reads and
 * writes to a SQLite repository and exchanging inspections, detail photos and suggested services
 * with a server through an HTTP repository. UploadInspectionsAsync sends one inspection directly,
 * removes local rows for details the server accepted, runs a vehicle sync and then downloads
 * recent inspections again. The batch path works in two steps: SetUpdatedINSTAData fills an
 * up-sync model, then DoProcessUpSyncResponse applies the server's answer or ProcessUpSyncFailed
 * resets local state. Negative ids mark groups, inspections and details created on the device;
 * once the server returns real ids, those rows are deleted or rewritten. Downloads are
 * incremental, keyed by a last-download timestamp stored per vehicle or fleet and per table name.
 */
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Interfaces.Sqlite;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Services
{
    /// <summary>
    /// Serves both the inspection screens and the sync machinery: IsSyncUpRequiredAsync lets a sync
    /// coordinator ask whether local inspection data awaits upload.
    /// </summary>
    public class UntrackedInspectionService : IUntrackedInspectionService, ISyncRequiredService
    {
        private readonly IUntrackedInspectionServiceHttpRepository untrackedInspectionServiceHttpRepository;
        private readonly IUntrackedInspectionSqlLiteRepository untrackedInspectionSqlLiteRepository;
        private readonly IResourceSqlLiteRepository resourceSqliteRepository;
        private readonly IAccountService accountService;
        private readonly IVehicleService vehicleService;
        private readonly IFleetService fleetService;
        private readonly IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository;
        private readonly IPlatformService platformService;
        private readonly ISessionService sessionService;
        private readonly IUnSyncPhotoService unSyncPhotoService;
        private readonly IPerformanceTrackingSqliteRepository performanceTrackingSqliteRepository;

        /// <summary>
        /// Used only in MoveToLocalInspectionDetailPhotoAsync, to split a folder path into segments
        /// and read the last one.
        /// </summary>
        private const string PATH_DELIMETER = @"/";

        public UntrackedInspectionService(IUntrackedInspectionServiceHttpRepository untrackedInspectionServiceHttpRepository,
            IUntrackedInspectionSqlLiteRepository untrackedInspectionSqlLiteRepository,
            IResourceSqlLiteRepository resourceSqliteRepository,
            IAccountService accountService,
            IVehicleService vehicleService,
            IFleetService fleetService,
            IIncrementalSyncSqlLiteRepository incrementalSyncSqlLiteRepository,
            IPlatformService _platformService,
            ISessionService sessionService,
            IUnSyncPhotoService unSyncPhotoService,
            IPerformanceTrackingSqliteRepository performanceTrackingSqliteRepository)
        {
            this.untrackedInspectionServiceHttpRepository = untrackedInspectionServiceHttpRepository;
            this.untrackedInspectionSqlLiteRepository = untrackedInspectionSqlLiteRepository;
            this.resourceSqliteRepository = resourceSqliteRepository;
            this.accountService = accountService;
            this.vehicleService = vehicleService;
            this.fleetService = fleetService;
            this.incrementalSyncSqlLiteRepository = incrementalSyncSqlLiteRepository;
            this.platformService = _platformService;
            this.sessionService = sessionService;
            this.unSyncPhotoService = unSyncPhotoService;
            this.performanceTrackingSqliteRepository = performanceTrackingSqliteRepository;
        }

        /// <summary>
        /// Id allocation is left entirely to the repository; callers use the result for a new group
        /// row before saving it.
        /// </summary>
        public async Task<int> GetNextNewInspectionGroupIdAsync()
        {
            var result = await this.untrackedInspectionSqlLiteRepository.GetNextNewInspectionGroupIdAsync();
            return result;
        }

        public async Task<int> GetNextNewInspectionIdAsync()
        {
            var result = await this.untrackedInspectionSqlLiteRepository.GetNextNewInspectionIdAsync();
            return result;
        }

        /// <summary>
        /// Returns the repository's summary for one vehicle and mounting position code, as stored
        /// by DownloadRecentInspectionsInfoByFleetAsync.
        /// </summary>
        public async Task<UntrackedInspectionInfo> GetInspectionInfoByVehicleIdandMPAsync(int vehicleId, string mountingPosCode)
        {
            var result = await this.untrackedInspectionSqlLiteRepository.GetInspectionInfoByVehicleIdandMPAsync(vehicleId, mountingPosCode);
            return result;
        }

        public async Task<bool> SaveInspectionAsync(UntrackedInspection untrackedInspection)
        {
            var result = await this.untrackedInspectionSqlLiteRepository.SaveInspectionAsync(untrackedInspection);
            return result;
        }

        public async Task<List<UntrackedInspection>> GetUntrackedInspectionByVehicleIdAndInspectionDate(List<int> vehicleId, DateTime inspectionDate)
        {
            var result = await this.untrackedInspectionSqlLiteRepository.GetUntrackedInspectionByVehicleIdAndInspectionDate(vehicleId, inspectionDate);
            return result;
        }

        public async Task<List<UntrackedInspectionDetail>> GetUntrackedInspectionDetails(int untrackedInspectionId)
        {
            var result = await this.untrackedInspectionSqlLiteRepository.GetUntrackedInspectionDetails(untrackedInspectionId);
            return result;
        }

        public async Task<double?> GetPressureByIndividualVehcleIdAndMountinPositionAsync(int individualVehicleId, string mountingPositionDescription)
        {
            var result = await this.untrackedInspectionSqlLiteRepository.GetPressureByIndividualVehcleIdAndMountinPositionAsync(individualVehicleId, mountingPositionDescription);
            return result;
        }

        /// <summary>
        /// Returns null when the vehicle has neither new nor previous inspections; otherwise one or
        /// two categories, with the new category first, each sorted newest first.
        /// </summary>
        public async Task<List<UntrackedInspectionCategory>> GetInspectionCategoriesAsync(int vehicleId)
        {
            var newInspections = await this.untrackedInspectionSqlLiteRepository.GetNewInspectionsByIndividualVehicleId(vehicleId);
            List<UntrackedInspection> previousInspections = null;
            // A failure while reading previous inspections is swallowed and treated as having
            // none, so new inspections still appear.
            try
            {
                previousInspections = await this.untrackedInspectionSqlLiteRepository.GetPreviousInspectionsByIndividualVehicleId(vehicleId);
            }
            catch (Exception)
            {
            }
            // Stays null unless at least one list has entries, so callers get null rather than an
            // empty list.
            List<UntrackedInspectionCategory> groupedResult = null;

            if ((newInspections != null && newInspections.Any()) || (previousInspections != null && previousInspections.Any()))
            {
                groupedResult = new List<UntrackedInspectionCategory>();

                if (newInspections != null && newInspections.Any())
                {
                    var group1 = new UntrackedInspectionCategory
                    {
                        Inspections = newInspections.OrderByDescending(x => x.InspectionDateTime),
                        IsNewInspections = true
                    };

                    groupedResult.Add(group1);
                }

                if (previousInspections != null && previousInspections.Any())
                {
                    var group2 = new UntrackedInspectionCategory
                    {
                        Inspections = previousInspections.OrderByDescending(x => x.InspectionDateTime)
                    };
                    // The previous-inspections category is flagged explicitly as not new, which
                    // lets the view tell the two groups apart.
                    group2.IsNewInspections = false;

                    groupedResult.Add(group2);
                }
            }

            return groupedResult;
        }

        public async Task<UntrackedInspection> GetInspectionAsync(int inspectionId)
        {
            var inspection = await this.untrackedInspectionSqlLiteRepository.GetInspectionAsync(inspectionId);

            return inspection;
        }

        /// <summary>
        /// Does nothing for a vehicle id of zero or less, or when the device is offline; in those
        /// cases the last-download timestamp is not moved.
        /// </summary>
        private async Task DownloadRecentInspectionsAsync(int vehicleId)
        {
            if (vehicleId > 0)
            {
                var isConnectedToNetwork = await this.platformService.IsConnectedToNetwork();

                if (isConnectedToNetwork)
                {
                    // The timestamp is stored per vehicle and per table, so the server returns
                    // only inspections changed since this vehicle's last download.
                    var lastDate = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByVehicleId(vehicleId, Constants.GetTableName(Constants.TableName.UntrackedInspection));

                    var untrackedInspections = await this.untrackedInspectionServiceHttpRepository.GetUntrackedInspectionsByVehicleId(vehicleId, lastDate);
                    
                    //Convert INSTA-168905 Utc Time
                    if (untrackedInspections != null)
                    foreach (var ui in untrackedInspections)
                    {
                        // Server times are turned into device-local times before storage; Value
                        // requires each downloaded inspection to carry a date.
                        ui.InspectionDateTime = ui.InspectionDateTime.Value.ToLocalTime();
                    }
                                                            
                    if (untrackedInspections != null)
                    {
                        foreach(var ui in untrackedInspections)
                        {
                            foreach(var inspection in ui.Details)
                            {
                                // Each detail's photo is fetched and written to local storage, and
                                // its ImagePath is replaced with the local path, or with null when
                                // the server has no photo bytes.
                                var updatedImagePath = await GetInspectionDetailPhotoAysnc(inspection.Id);
                                inspection.ImagePath = updatedImagePath;

                            }
                        }
                        // Inspections and their details are stored in one batch, only after every
                        // photo has been written.
                        await this.untrackedInspectionSqlLiteRepository.InsertUpdateInspectionAndDetails(untrackedInspections.ToList());
                    }

                    // The timestamp advances even when the server returned nothing, so the next
                    // call asks only for newer changes.
                    await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByVehicleId(vehicleId, Constants.GetTableName(Constants.TableName.UntrackedInspection));
                }
            }
        }

        /// <summary>
        /// Returns the Result entries that failed. An empty list covers offline, a missing
        /// inspection or vehicle, and full success alike, so callers cannot tell these cases apart
        /// from the list.
        /// </summary>
        public async Task<List<Result>> UploadInspectionsAsync(int untrackedInspectionId)
        {
            var results = new List<Result>();

            var isConnectedToNetwork = await this.platformService.IsConnectedToNetwork();

            if (isConnectedToNetwork)
            {
                var untrackedInspection = await GetInspectionAsync(untrackedInspectionId);

                if (untrackedInspection != null)
                {
                    var vehicle = await this.vehicleService.GetVehicleAsync(untrackedInspection.IndividualVehicleId);

                    if (vehicle != null)
                    {
                        // The fleet id goes into the upload model and is used again when the
                        // server answers with error code 203.
                        var fleetId = await this.fleetService.GetFleetIdByDepotIdAsync(vehicle.DepotId);

                        List<Vehicle> newVehicles = null;

                        var depots = await this.fleetService.GetDepotsAsync(fleetId);

                        if (depots != null && depots.Any())
                        {
                            newVehicles = new List<Vehicle>();

                            foreach (var depot in depots)
                            {
                                newVehicles.AddRange(await this.vehicleService.GetNewVehiclesAsync(depot.Id));
                            }
                        }

                        List<VehicleStandard> newVehicleStandards = null;

                        if (newVehicles != null && newVehicles.Any())
                        {
                            newVehicleStandards = new List<VehicleStandard>();

                            foreach (var newVehicle in newVehicles)
                            {
                                newVehicleStandards.AddRange(await this.vehicleService.GetVehicleStandardsByVehicleIdAsync(newVehicle.Id));
                            }
                        }

                        var uploadModel = new UntrackedInspectionUpload()
                        {
                            DeviceId = this.platformService.GetDeviceId(),
                            FleetId = fleetId,
                            UntrackedInspection = untrackedInspection
                        };

                        // The inspection date is sent as a string formatted by
                        // UtcDateForIncrementalSync; an inspection without a date sends an empty
                        // string.
                        if (uploadModel.UntrackedInspection.InspectionDateTime.HasValue)
                        {
                            uploadModel.UntrackedInspectionDate = UtcDateForIncrementalSync.ToDateString(uploadModel.UntrackedInspection.InspectionDateTime.Value);
                        }
                        else
                        {
                            uploadModel.UntrackedInspectionDate = string.Empty;
                        }

                        var result = await this.untrackedInspectionServiceHttpRepository.UploadInspection(uploadModel);

                        if (result != null)
                        {
                            if (!result.HasError)
                            {
                                // Each detail result either clears the matching local detail on
                                // success or is added to the returned failures. Results whose
                                // local detail row no longer exists are skipped.
                                foreach (var detailResult in result.DetailResults)
                                {
                                    var existingRecordDetail = await this.untrackedInspectionSqlLiteRepository.GetUntrackedInspectionDetailById(detailResult.Id);

                                    if (existingRecordDetail != null )
                                    {
                                        if (!detailResult.HasError)
                                        {
                                            if (!string.IsNullOrEmpty(existingRecordDetail.ImagePath))
                                            {
                                                // The photo is uploaded before the detail row is
                                                // deleted, while UniqueId and ImagePath are still in
                                                // hand from the loaded record.
                                                await UploadInspectionDetailPhotoAsync(existingRecordDetail.UniqueId, existingRecordDetail.ImagePath);
                                            }

                                            await this.untrackedInspectionSqlLiteRepository.DeleteUntrackedInspectionDetail(existingRecordDetail);

                                            // Suggestions are looked up by the detail's in-memory
                                            // Id after the row is gone, then removed one by one.
                                            var suggestions = await this.untrackedInspectionSqlLiteRepository.GetUntrackedInspectionSuggestionServiceByUntrackedInspectionDetailId(existingRecordDetail.Id);
                                            foreach(var suggestion in suggestions)
                                            {
                                                await this.untrackedInspectionSqlLiteRepository.DeleteUntrackedInspectionDetailsSuggestionService(suggestion);
                                            }
                                        }
                                        else
                                        {
                                            results.Add(detailResult);
                                        }
                                    }
                                }

                                // The vehicle's last inspection date is updated and a vehicle
                                // up-sync runs with the inspection-sync flag set, followed by a
                                // fresh vehicle download for the depot.
                                await this.untrackedInspectionSqlLiteRepository.UpdateVehiclelastInspectionDate(untrackedInspection);
                                vehicleService.SetIsFromInsectionSync(true);
                                await this.vehicleService.DoSyncUpAsync();
                                await this.vehicleService.DownloadVehiclesAsync(vehicle.DepotId);

                                // The master inspection row is deleted only when no detail failed,
                                // so failed details keep their parent for a later retry.
                                if (!result.DetailResults.Exists(x => x.HasError))
                                {
                                    var existingRecordMaster = await this.untrackedInspectionSqlLiteRepository.GetUntrackedInspectionById(result.Id);

                                    if(existingRecordMaster != null)
                                    {
                                        await this.untrackedInspectionSqlLiteRepository.DeleteUntrackedInspection(existingRecordMaster);
                                    }
                                    
                                }
                                // The vehicle is looked up again by depot and number after the
                                // download, so the recent-inspection download uses the id stored
                                // by that download.
                                var vehicleResult = await this.vehicleService.GetVehicleByDepotAndNumberAsync(vehicle.DepotId, vehicle.Number);
                                await DownloadRecentInspectionsAsync(vehicleResult.Id);
                                
                            }
                            else
                            {
                                // For error code 203 no failure is returned. Instead, vehicles for
                                // the depot are downloaded, inspections for the matching vehicle
                                // are fetched again, and suggested services for the fleet are
                                // refreshed. Any other error returns the master result.
                                if (result.ErrorCode == 203)
                                {
                                    await this.vehicleService.DownloadVehiclesAsync(vehicle.DepotId);
                                    var newVehicleDepot = await this.vehicleService.GetVehicleByDepotAndNumberAsync(vehicle.DepotId, vehicle.Number);
                                    await DownloadRecentInspectionsAsync(newVehicleDepot.Id);
                                    await DownloadRecentInspectionsDetailSuggestedServicesByFleetAsync(fleetId);
                                }
                                else
                                {
                                    results.Add(result);
                                }
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Returns null when no file exists at path. If the file's folder ends in a segment named
        /// temp (any case), the file is moved into images/untrackedinspectiondetails below that
        /// folder and the new path is returned; otherwise the existing path is returned.
        /// </summary>
        public async Task<string> MoveToLocalInspectionDetailPhotoAsync(string path, int untrackedInspectionDetailId)
        {
            IFile sourcefile = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(path);

            if (sourcefile == null)
            {
                return null;
            }

            var filename = sourcefile.Name;

            // The folder is the text before the file name: for "/x/Temp/a.jpg" with name "a.jpg",
            // the split gives "/x/Temp/".
            var folderName = path.Split(new string[] { filename }, StringSplitOptions.RemoveEmptyEntries)[0];
            var localFolder = await PCLStorage.FileSystem.Current.GetFolderFromPathAsync(folderName);

            var file = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(path);

            if (await localFolder.CheckExistsAsync(file.Name) == ExistenceCheckResult.FileExists)
            {
                var localfile = await localFolder.GetFileAsync(file.Name);

                var pathArray = localFolder.Path.Split(new string[] { PATH_DELIMETER }, StringSplitOptions.RemoveEmptyEntries);

                // For a folder path "/x/Temp" the segments are "x" and "Temp", so the value
                // compared below is "temp".
                var isTempFolderType = pathArray[pathArray.Length - 1].ToLower();

                var movedFilePath = string.Empty;

                if (isTempFolderType == "temp")
                {

                    // Subfolders are opened if present and created otherwise, so repeated moves
                    // reuse the same directory.
                    var untrackedInspectionDetailDirectory = await (await localFolder
                        .CreateFolderAsync("images", CreationCollisionOption.OpenIfExists))
                        .CreateFolderAsync("untrackedinspectiondetails", CreationCollisionOption.OpenIfExists);

                    // The destination file is created first so its path is known; the move then
                    // overwrites that placeholder through NameCollisionOption.ReplaceExisting.
                    IFile destnationFile = await untrackedInspectionDetailDirectory.CreateFileAsync($"{localfile.Name}", CreationCollisionOption.ReplaceExisting);

                    movedFilePath = destnationFile.Path;

                    await localfile.MoveAsync(destnationFile.Path, NameCollisionOption.ReplaceExisting);
                }
                else
                {
                    movedFilePath = localfile.Path;
                }
                

                return movedFilePath;

            }

            // Reached when the file is not listed in the derived folder; the caller keeps the path
            // it passed in.
            return path;
        }

        [Obsolete("This functionality will remove after new photo sync implementation")]
        public async Task<bool> UploadInspectionDetailPhotoAsync(string untrackedInspectionDetailUniqueId, string path)
        {
            var file = await this.GetFileFromTempDirectoryOrDefault(path);
            if (file == null)
            {
                file = await FileSystem.Current.GetFileFromPathAsync(path);
            }

            return await UploadStreamToHttpRespository(untrackedInspectionDetailUniqueId, file);
        }

        [Obsolete("This functionality will remove after new photo sync implementation")]
        private async Task<bool> UploadStreamToHttpRespository(string untrackedInspectionDetailUniqueId, IFile file)
        {
            // A missing file counts as a successful upload, so UploadInspectionsAsync goes on to
            // delete the detail row.
            if (file == null)
            {
                return true;
            }

            try
            {
                var stream = await file.OpenAsync(PCLStorage.FileAccess.Read);
                return await this.untrackedInspectionServiceHttpRepository.UploadUntrackedInspectionPhoto(stream, untrackedInspectionDetailUniqueId, file.Name);
            }
            catch (System.Exception)
            {
                // Rethrows without wrapping, so upload errors reach the caller with their original
                // stack trace.
                throw;
            }
        }


        /// <summary>
        /// Writes the server photo as "{id}.JPG" (for id 42, "42.JPG") in
        /// LocalStorage/Temp/images/untrackedinspectiondetails and returns its path. It returns
        /// null when the server sends no bytes; the folders are created either way.
        /// </summary>
        private async Task<string> GetInspectionDetailPhotoAysnc(int untrackedInspectionDetailId)
        {
            var localFolder = FileSystem.Current.LocalStorage;
            var untrackedInspectionDetailsFolder = await OpenOrCreateInspectionDetailsFolderFrom(localFolder);
            var filename = String.Format("{0}.JPG", untrackedInspectionDetailId.ToString());
            var photoBytes = await this.untrackedInspectionServiceHttpRepository.GetUntrackedInspectionDetailPhoto(untrackedInspectionDetailId);
            if (photoBytes != null && photoBytes.Count() > 0 )
            {
                // ReplaceExisting means a new download overwrites an earlier photo for the same
                // detail id.
                IFile photoFile = await untrackedInspectionDetailsFolder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
                using (System.IO.Stream fileHandler = await photoFile.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                {
                    await fileHandler.WriteAsync(photoBytes, 0, photoBytes.Length);
                    // Returning inside the using block still disposes the stream before the caller
                    // continues.
                    return photoFile.Path;
                }
            }
            else
            {
                return null;
            }
            
        }

        /// <summary>
        /// Matches on the detail's DamageId and only the "en-US" entries; returns null when no
        /// entry matches.
        /// </summary>
        public string GetDamageName(IReadOnlyCollection<Damage> damage, UntrackedInspectionDetail inspectionDetail)
        {
            return (from d in damage
                    where d.Id == inspectionDetail.DamageId &&
                        d.LanguageCode == "en-US"
                    select d.Name).FirstOrDefault();
        }

        /// <summary>
        /// Compares the date part of each stored inspection with the device's local today. An
        /// inspection without a date converts to DateTime.MinValue and never matches.
        /// </summary>
        public async Task<bool> HasTodayInspection(int vehicleId)
        {
            var hasInspection = false;
            var result = await this.untrackedInspectionSqlLiteRepository.GetInstaUntrackedInspectionsByVehicleId(vehicleId);

            if (result.Any())
            {
                if ((result.Where(x => Convert.ToDateTime(x.InspectionDateTime).Date == DateTime.Now.Date).ToList()).Any())
                {
                    hasInspection = true;
                }
            }
            return hasInspection;
        }

        /// <summary>
        /// Same check as HasTodayInspection, but against the date part of the given inspectionDate,
        /// so the time of day is ignored.
        /// </summary>
        public async Task<bool> IsDuplicateInspection(int vehicleId, DateTime inspectionDate)
        {
            var hasInspection = false;
            var result = await this.untrackedInspectionSqlLiteRepository.GetInstaUntrackedInspectionsByVehicleId(vehicleId);

            if (result.Any())
            {
                if ((result.Where(x => Convert.ToDateTime(x.InspectionDateTime).Date == inspectionDate.Date).ToList()).Any())
                {
                    hasInspection = true;
                }
            }
            return hasInspection;
        }

        /// <summary>
        /// Keeps one inspection per calendar day, the first of each day in repository order, sorted
        /// newest first. Two inspections on one day and one on the next give two results. Any
        /// exception yields an empty list.
        /// </summary>
        public async Task<List<UntrackedInspection>> GetDepotInspectionAsync(int depotId)
        {
            List<UntrackedInspection> fUntrackedInspection = new List<UntrackedInspection>();
            try
            {
                var data = await this.untrackedInspectionSqlLiteRepository.GetDepotInspectionAsync(depotId);
                if (data.Any())
                {

                    // The key is the date formatted as MM/dd/yyyy; inspections without a date
                    // format to an empty string and share a single group.
                    var grouped = from prod in data
                                  group prod by string.Format("{0:MM/dd/yyyy}", prod.InspectionDateTime) into grp
                                  select grp.First();

                    // Ids of the kept inspections, used to pick them back out of the full list in
                    // date order.
                    List<int> UntrackedInspectionDate = grouped.Select(x => x.Id).ToList();

                    var uDetail = from i in data
                                  where UntrackedInspectionDate.Contains(i.Id)
                                  orderby i.InspectionDateTime descending
                                  select i;

                    fUntrackedInspection = uDetail.ToList();
                }
            }
            catch { }

            return fUntrackedInspection;
        }

        public async Task<List<UntrackedInspection>> GetDepotInspectionByDateAsync(int depotId, DateTime selectedDate)
        {
            var result = await this.untrackedInspectionSqlLiteRepository.GetDepotInspectionByDateAsync(depotId, selectedDate);
            return result;
        }

        /// <summary>
        /// Loads every stored detail, keeps those that belong to the given inspections, and
        /// attaches each one's suggested services from a separate lookup per detail.
        /// </summary>
        public async Task<List<UntrackedInspectionDetail>> GetInspectionDetailSuggestedServicesReportAsync(List<UntrackedInspection> untrackedInspection)
        {
            var allInspectionDetail = await this.untrackedInspectionSqlLiteRepository.GetAllInspectionDetails();

            var inspectionIds = (from grp in untrackedInspection
                                 select grp.Id).ToList();

            var var_untrackedInspectionDetail = from i in allInspectionDetail
                                                where inspectionIds.Contains(i.UntrackedInspectionId)
                                                select i;

            var filteredInspectionDetail = var_untrackedInspectionDetail.ToList();

            if (filteredInspectionDetail != null)
            {
                foreach (var detail in filteredInspectionDetail)
                {
                    var suggestedServices = await this.untrackedInspectionSqlLiteRepository.GetUntrackedInspectionSuggestionServiceByUntrackedInspectionDetailId(detail.Id);
                    detail.SuggestedServices = suggestedServices;
                }
            }
            return filteredInspectionDetail;
        }

        public async Task<Vehicle> GetVehicle(int untrackedInspectionId)
        {
            var result = await this.untrackedInspectionSqlLiteRepository.GetVehicle(untrackedInspectionId);
            return result;
        }

        /// <summary>
        /// Needs a non-empty list; the first inspection's date is returned, or DateTime.MinValue
        /// when it has none.
        /// </summary>
        public DateTime GetInspectionDate(List<UntrackedInspection> untrackedInspection)
        {
            return Convert.ToDateTime(untrackedInspection.FirstOrDefault().InspectionDateTime);
        }

        /// <summary>
        /// Same match as GetDamageName; returns 0, the default int, when no "en-US" entry has the
        /// detail's DamageId.
        /// </summary>
        public int GetDamageLevel(IReadOnlyCollection<Damage> damage, UntrackedInspectionDetail inspectionDetail)
        {
            return (from d in damage
                    where d.Id == inspectionDetail.DamageId &&
                         d.LanguageCode == "en-US"
                    select d.Level).FirstOrDefault();
        }

        public Task<bool> IsSyncUpRequiredAsync()
        {
            return this.untrackedInspectionSqlLiteRepository.IsSyncUpRequiredAsync();
        }

        /// <summary>
        /// Does no work and returns an already completed task holding an empty result list.
        /// </summary>
        [Obsolete("This Method is No longer Used")]
        public Task<List<Result>> DoSyncUpAsync()
        {
            var response = new List<Result>();

            return Task.FromResult(response);
        }

        /// <summary>
        /// The stored row is deleted while the object still carries its local id, then the id is
        /// replaced so the caller can save it again under the server id.
        /// </summary>
        private async Task<UntrackedVehicleInspectionGroup> PrepareNewUntrackedInspectionGroupForSave(UntrackedVehicleInspectionGroup inspectionGroup, int newId)
        {
            await this.untrackedInspectionSqlLiteRepository.DeleteUntrackedVehicleInspectionGroup(inspectionGroup);
            inspectionGroup.Id = newId;
            return inspectionGroup;
        }

        /// <summary>
        /// Skips fleet ids of zero or less and offline devices. The last-download date is passed on
        /// to the repository along with the downloaded rows, and the timestamp advances even when
        /// nothing was returned.
        /// </summary>
        private async Task DownloadRecentInspectionsDetailSuggestedServicesByFleetAsync(int fleetId)
        {
            if (fleetId > 0)
            {
                var isConnectedToNetwork = await this.platformService.IsConnectedToNetwork();

                if (isConnectedToNetwork)
                {
                    var lastDate = await this.incrementalSyncSqlLiteRepository.GetLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.UntrackedInspectionDetailsSuggestionService));

                    IReadOnlyCollection<UntrackedInspectionDetailSuggestedServices> untrackedInspectionDetailSuggestedServices = null;

                    untrackedInspectionDetailSuggestedServices = await this.untrackedInspectionServiceHttpRepository.GetUntrackedInspectionDetailSuggestedServices(fleetId, lastDate);

                    if (untrackedInspectionDetailSuggestedServices != null)
                    {
                        await this.untrackedInspectionSqlLiteRepository.InsertOrUpdateUntrackedInspectionDetailSuggestionServices(untrackedInspectionDetailSuggestedServices.ToList(), lastDate);
                    }

                    await this.incrementalSyncSqlLiteRepository.UpdateLastDownloadByFleetId(fleetId, Constants.GetTableName(Constants.TableName.UntrackedInspectionDetailsSuggestionService));
                }
            }
        }
        /// <summary>
        /// Unlike the other downloads this keeps no timestamp: the full info list for the fleet is
        /// fetched on each call.
        /// </summary>
        public async Task DownloadRecentInspectionsInfoByFleetAsync(int fleetId)
        {
            if (fleetId > 0)
            {
                var isConnectedToNetwork = await this.platformService.IsConnectedToNetwork();

                if (isConnectedToNetwork)
                {
                    IReadOnlyCollection<UntrackedInspectionInfo> untrackedInspectionInfos = null;

                    untrackedInspectionInfos = await this.untrackedInspectionServiceHttpRepository.GetUntrackedInspectionInfosByFleetId(fleetId);

                    if (untrackedInspectionInfos != null)
                    {
                        await this.untrackedInspectionSqlLiteRepository.InsertUntrackedInspectionInfosByFleetId(untrackedInspectionInfos.ToList(), fleetId);
                    }
                }
            }
        }
        
        public Task<UntrackedVehicleInspectionGroup> SaveUntrackedVehicleInspectionGroup(UntrackedVehicleInspectionGroup untrackedVehicleInspectionGroup)
        {
            return this.untrackedInspectionSqlLiteRepository.SaveUntrackedVehicleInspectionGroupAsync(untrackedVehicleInspectionGroup);
        }

        /// <summary>
        /// Group lookups below are thin pass-throughs; ids and ordering are decided by the
        /// repository.
        /// </summary>
        public Task<IReadOnlyCollection<UntrackedInspection>> GetInspectionsByGroup(UntrackedVehicleInspectionGroup inspectionGroup)
        {
            return this.untrackedInspectionSqlLiteRepository.GetInspectionsByGroup(inspectionGroup);
        }

        public Task<IReadOnlyCollection<UntrackedVehicleInspectionGroup>> GetInspectionGroups(int depotId)
        {
            return this.untrackedInspectionSqlLiteRepository.GetInspectionGroups(depotId);
        }

        public Task<UntrackedInspection> GetVehicleInspectionByGroup(int vehicleId, int inspectionGroupId)
        {
            return this.untrackedInspectionSqlLiteRepository.GetVehicleInspectionByGroup(vehicleId, inspectionGroupId);
        }

        public Task<UntrackedInspection> GetLastInspectionForInspectionGroup(int inspectionGroupId)
        {
            return this.untrackedInspectionSqlLiteRepository.GetLastInspectionForInspectionGroup(inspectionGroupId);
        }

        public Task<UntrackedVehicleInspectionGroup> GetInspectionGroupById(int untrackedInspectionGroupId)
        {
            return this.untrackedInspectionSqlLiteRepository.GetInspectionGroupById(untrackedInspectionGroupId);
        }

        /// <summary>
        /// Fills upSyncModel.INSTASyncModel with groups to send, one upload entry per updated
        /// inspection, and the updated performance-tracking tires. Inspections that cannot be
        /// reloaded, or whose vehicle is missing, are left out without notice.
        /// </summary>
        public async Task SetUpdatedINSTAData(UpSyncModel upSyncModel)
        {
            var inspectionGroups = await this.untrackedInspectionSqlLiteRepository.GetNewOrUpdatedInspectionGroups();

            var inspectionWithUpdate = await this.untrackedInspectionSqlLiteRepository.GetUntrackedInspectionByIsUpdated();

            foreach (var inspectiongroup in inspectionGroups)
            {
                // Group selection depends on the whole set of updated inspections; see
                // IsValidInspectionGroupForUpload.
                if (IsValidInspectionGroupForUpload(inspectionGroups, inspectionWithUpdate, inspectiongroup))
                {
                    upSyncModel.INSTASyncModel.UntrackedVehicleInspectionGroups.Add(inspectiongroup);
                }
            }

            foreach (var untrackedInspection in inspectionWithUpdate)
            {
                // Reloaded by id through GetInspectionAsync so the upload carries the record in
                // that shape, including the Details used below.
                var inspection = await GetInspectionAsync(untrackedInspection.Id);

                if (inspection != null)
                {
                    var vehicle = await this.vehicleService.GetVehicleAsync(untrackedInspection.IndividualVehicleId);
                    if (vehicle != null)
                    {
                        var fleetId = await this.fleetService.GetFleetIdByDepotIdAsync(vehicle.DepotId);

                        var untrackedInspectionUpload = new UntrackedInspectionUpload();
                        untrackedInspectionUpload.DeviceId = this.platformService.GetDeviceId();
                        untrackedInspectionUpload.FleetId = fleetId;

                        // Each detail receives its performance-tracking inspection before the
                        // inspection is attached to the upload entry.
                        await HydratePerformanceTrackingProperty(inspection.Details);
                        untrackedInspectionUpload.UntrackedInspection = inspection;
                        if (untrackedInspectionUpload.UntrackedInspection.InspectionDateTime.HasValue)
                        {
                            untrackedInspectionUpload.UntrackedInspectionDate = UtcDateForIncrementalSync.ToDateString(untrackedInspectionUpload.UntrackedInspection.InspectionDateTime.Value);
                        }
                        else
                        {
                            untrackedInspectionUpload.UntrackedInspectionDate = string.Empty;
                        }
                        upSyncModel.INSTASyncModel.UntrackedInspectionUploads.Add(untrackedInspectionUpload);
                    }
                }
            }

            upSyncModel.INSTASyncModel.PerformanceTrackingTires = await this.untrackedInspectionSqlLiteRepository.GetPerformanceTrackingTiresByIsUpdated();

        }

        /// <summary>
        /// A group is sent when an updated inspection belongs to it, or when there are no updated
        /// inspections and the group id is positive. With no updated inspections and groups -3 and
        /// 5, only 5 is sent; with one updated inspection in group -3, only -3 is sent.
        /// </summary>
        private bool IsValidInspectionGroupForUpload(IReadOnlyCollection<UntrackedVehicleInspectionGroup> inspectionGroups, List<UntrackedInspection> inspections, UntrackedVehicleInspectionGroup untrackedInspectiongroup)
        {
            return (inspections.Any(x => x.UntrackedVehicleInspectionGroupId == untrackedInspectiongroup.Id)
                || (inspectionGroups.Any() && inspections.Count() == 0 && untrackedInspectiongroup.Id > 0));

        }

        /// <summary>
        /// Each detail gets a one-element list holding its performance-tracking inspection when the
        /// fleet service finds one; details without one are left unchanged.
        /// </summary>
        private async Task HydratePerformanceTrackingProperty(List<UntrackedInspectionDetail> inspections)
        {
            foreach (var inspectionDetail in inspections)
            {
                var performanceTrackingInspection = await this.fleetService.GetPerformanceTrackingInspectionByUntrackedInspectionDetailId(inspectionDetail.Id);
                if (performanceTrackingInspection != null)
                {
                    inspectionDetail.PerformanceTrackingInspection = new List<Domain.PerformanceTracking.Model.PerformanceTrackingInspection>() { performanceTrackingInspection };
                }
            }
        }

        [Obsolete("This functionality will be removed after new photo sync implementation")]
        private async Task<IFile> GetFileFromTempDirectoryOrDefault(string fileName)
        {
            try
            {
                var folder = await FileSystem.Current.GetFolderFromPathAsync(Infrastructure.SqlLite.DataBaseHelperClass.GetInstance().DatabaseFilePath);
                var untrackedInspectionDetailDirectory = await this.OpenOrCreateInspectionDetailsFolderFrom(folder);
                return await FileSystem.Current.GetFileFromPathAsync(untrackedInspectionDetailDirectory.Path + "/" + fileName);
            }
            catch (System.ArgumentNullException)
            {
                return null;
            }
        }

        /// <summary>
        /// Opens or creates Temp, then images, then untrackedinspectiondetails below the parent and
        /// returns the innermost folder; a null parent throws, which
        /// GetFileFromTempDirectoryOrDefault turns into null.
        /// </summary>
        private async Task<IFolder> OpenOrCreateInspectionDetailsFolderFrom(IFolder parentFolder)
        {
            if (parentFolder == null)
            {
                throw new System.ArgumentNullException("parentFolder");
            }

            return await (await (await parentFolder.CreateFolderAsync("Temp", CreationCollisionOption.OpenIfExists))
                .CreateFolderAsync("images", CreationCollisionOption.OpenIfExists))
                .CreateFolderAsync("untrackedinspectiondetails", CreationCollisionOption.OpenIfExists);
        }

        /// <summary>
        /// Processing begins when either response list is non-null and has entries. Groups are
        /// processed before inspections, and performance-tracking tires are only
        /// saved when at least one of the two lists has entries.
        /// </summary>
        public async Task DoProcessUpSyncResponse(INSTASyncResponseModel instaSyncResponseModel)
        {
            if (instaSyncResponseModel != null && (instaSyncResponseModel.UntrackedInspectionUploadResponses?.Any() == true || instaSyncResponseModel.UntrackedVehicleInspectionGroupResponses?.Any() == true))
            {
                if (instaSyncResponseModel.UntrackedVehicleInspectionGroupResponses != null)
                {
                    await ProcessVehicleInspectionGroupData(instaSyncResponseModel.UntrackedVehicleInspectionGroupResponses);
                }
                if (instaSyncResponseModel.UntrackedInspectionUploadResponses != null && instaSyncResponseModel.UntrackedInspectionUploadResponses.Any())
                {
                    await ProcessVehicleInspectionData(instaSyncResponseModel.UntrackedInspectionUploadResponses);
                }

                if (instaSyncResponseModel.PerformanceTrackingTires != null)
                {
                    // Select runs lazily, so IsUpdated is cleared as the repository enumerates the
                    // tires; this stops them from being sent again on the next up-sync.
                    var performanceTrackingTires = instaSyncResponseModel.PerformanceTrackingTires.Select(x => { x.IsUpdated = false; return x; });
                    await this.performanceTrackingSqliteRepository.SavePerformanceTrackingTire(performanceTrackingTires);
                }
            }
        }

        /// <summary>
        /// Each response whose local inspection still exists is handled in turn: queue photos,
        /// delete local details and their dependents, copy image paths onto the server copy, then
        /// delete the local master. All server copies are inserted in one batch at the end.
        /// </summary>
        private async Task ProcessVehicleInspectionData(List<UntrackedInspectionUploadResponse> untrackedInspectionUploadResponses)
        {
            List<UntrackedInspection> ProcessedInpsectionRecords = new List<UntrackedInspection>();

            foreach (var result in untrackedInspectionUploadResponses)
            {
                var untrackedInspection = await this.untrackedInspectionSqlLiteRepository.GetUntrackedInspectionById(result.LocalRecordId);
                if (untrackedInspection != null)
                {
                    var existingInspectionDetails = await this.untrackedInspectionSqlLiteRepository.GetUntrackedInspectionDetails(untrackedInspection.Id);
                    // The photo sync mode is read once per inspection; in the new mode no
                    // UnSyncPhoto entries are queued here.
                    var isNewPhotoSync = await this.accountService.IsNewPhotoSync();

                    foreach (var inspectionDetail in existingInspectionDetails)
                    {
                        if (!isNewPhotoSync)
                        {
                            // A photo is queued when the detail has an image and the response is
                            // not a duplicate. For a duplicate, only device-created details
                            // (negative id) whose UniqueId appears in the server's copy are
                            // queued.
                            if (!string.IsNullOrEmpty(inspectionDetail.ImagePath) &&
                                (!result.IsDuplicate ||
                                 (inspectionDetail.Id < 0 &&
                                  result.untrackedInspectionUpload?.UntrackedInspection?.Details?.Any(details => details.UniqueId.Equals(inspectionDetail.UniqueId)) == true)))
                            {
                                var unsyncPhoto = new UnSyncPhoto
                                {
                                    IsUpdated = true,
                                    TableName = Constants.TableName.UntrackedInspectionDetails,
                                    RecordId = inspectionDetail.UniqueId,
                                    ImagePath = inspectionDetail.ImagePath,
                                    CreateDateTime = DateTime.UtcNow
                                };

                                await this.unSyncPhotoService.SaveUnSyncPhotoAsync(unsyncPhoto);

                            }
                        }

                        // Suggestions are found by the deleted detail's in-memory Id, and
                        // performance-tracking rows are removed by the same id afterwards.
                        await this.untrackedInspectionSqlLiteRepository.DeleteUntrackedInspectionDetail(inspectionDetail);
                        var suggestions = await this.untrackedInspectionSqlLiteRepository.GetUntrackedInspectionSuggestionServiceByUntrackedInspectionDetailId(inspectionDetail.Id);
                        foreach (var suggestion in suggestions)
                        {
                            await this.untrackedInspectionSqlLiteRepository.DeleteUntrackedInspectionDetailsSuggestionService(suggestion);
                        }

                        await this.performanceTrackingSqliteRepository.DeletePerformanceTrackingInspectionDetailsByInspectionDetailId(inspectionDetail.Id);
                    }

                    if (result.IsDuplicate)
                    {
                        // For a duplicate, a device-created detail with the same UniqueId keeps
                        // its local image path; every other server detail has its photo downloaded
                        // by server id. Errors leave that detail's ImagePath as the server sent
                        // it.
                        foreach (var inspectionDetail in result.untrackedInspectionUpload.UntrackedInspection.Details)
                        {
                            try
                            {
                                var serverData = existingInspectionDetails.FirstOrDefault(x => x.UniqueId.Equals(inspectionDetail.UniqueId));
                                if (serverData != null && serverData.Id < 0)
                                {
                                    inspectionDetail.ImagePath = serverData.ImagePath;
                                    continue;
                                }
                                inspectionDetail.ImagePath = await this.GetInspectionDetailPhotoAysnc(inspectionDetail.Id);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        foreach (var inspectionDetail in result.untrackedInspectionUpload.UntrackedInspection.Details)
                        {
                            // For a normal upload the local image path is copied by UniqueId; a
                            // server detail with no local match gets null.
                            inspectionDetail.ImagePath = existingInspectionDetails.FirstOrDefault(detail => detail.UniqueId == inspectionDetail.UniqueId)?.ImagePath;
                        }
                    }
                    // remove localRecord
                    await this.untrackedInspectionSqlLiteRepository.DeleteUntrackedInspection(untrackedInspection);
                    // The server date is converted to local time, as in
                    // DownloadRecentInspectionsAsync, and requires a value; the upload time is
                    // stamped with the device's local now.
                    result.untrackedInspectionUpload.UntrackedInspection.InspectionDateTime = result.untrackedInspectionUpload.UntrackedInspection.InspectionDateTime.Value.ToLocalTime();
                    result.untrackedInspectionUpload.UntrackedInspection.UploadDateTime = DateTime.Now;
                    ProcessedInpsectionRecords.Add(result.untrackedInspectionUpload.UntrackedInspection);
                }
            }

            if (ProcessedInpsectionRecords.Any())
            {
                // Runs only when at least one response matched a local inspection.
                await this.untrackedInspectionSqlLiteRepository.InsertUpdateInspectionAndDetails(ProcessedInpsectionRecords);
            }
        }

        /// <summary>
        /// Only successful responses are applied; failed ones leave the local group unchanged. For
        /// a device-created group (negative id), yard-check vehicle references and the session
        /// selection are moved to the server id, and the old row is replaced. A server-known group
        /// is saved from the response as is.
        /// </summary>
        private async Task ProcessVehicleInspectionGroupData(List<UntrackedInspectionGroupResponseModel> untrackedVehicleInspectionGroupResponses)
        {
            UntrackedVehicleInspectionGroup recordForSave = null;
            foreach (var response in untrackedVehicleInspectionGroupResponses)
            {
                if (response.IsSuccess)
                {
                    if (response.LocalRecordId < 0)
                    {
                        await vehicleService.UpdateVehicleReferenceToYardCheck(response.LocalRecordId, response.untrackedInspectionGroup.Id);
                        await this.UpdateSessionServiceForSyncedInspectionGroup(response.LocalRecordId, response.untrackedInspectionGroup.Id);
                        
                        var inspectionGroup = await GetInspectionGroupById(response.LocalRecordId);

                        recordForSave = await PrepareNewUntrackedInspectionGroupForSave(inspectionGroup, response.untrackedInspectionGroup.Id);
                    }
                    else
                    {
                        recordForSave = response.untrackedInspectionGroup;
                    }
                    
                    // Clearing IsUpdated keeps the saved group out of the next up-sync.
                    recordForSave.IsUpdated = false;

                    await this.untrackedInspectionSqlLiteRepository.SaveUntrackedVehicleInspectionGroupAsync(recordForSave);
                }
            }
        }

        /// <summary>
        /// The session key holds the group id currently followed by the UI. It is replaced only
        /// when it equals the local id, so a selection of -4 becomes 120 when the server assigns
        /// 120; any other selection is left alone.
        /// </summary>
        private async Task UpdateSessionServiceForSyncedInspectionGroup (int localRecordId, int syncedInspectionGroupId)
        {
            if (this.sessionService.ContainsKey<int>("UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID"))
            {
                var currentSelectingInspectionGroupId = await this.sessionService.Get<int>("UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID");
                if (currentSelectingInspectionGroupId == localRecordId)
                {
                    await this.sessionService.Set<int>("UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID", syncedInspectionGroupId);
                }
            }
        }

        public async Task<IEnumerable<(UntrackedInspection Inspection, int VehicleId)>> GetDepotVehiclesLatestInspection(int depotId)
        {
            return await this.untrackedInspectionSqlLiteRepository.GetDepotVehiclesLatestInspection(depotId);
        }

        public async Task<UntrackedInspection> GetLastUntrackedInspectionForInService(int vehicleId)
        {
            var inspectionData = await this.untrackedInspectionSqlLiteRepository.GetLastUntrackedInspectionForInService(vehicleId);

            return inspectionData;
        }

        /// <summary>
        /// Called after a failed up-sync. Device-created groups, inspections and details (negative
        /// ids) are deleted; server-known ones have IsUpdated cleared and are saved back. A null
        /// model is ignored.
        /// </summary>
        public async Task ProcessUpSyncFailed(INSTASyncModel INSTASyncModel)
        {
            if (INSTASyncModel == null)
            {
                return;
            }

            foreach (var uploadGroup in INSTASyncModel.UntrackedVehicleInspectionGroups)
            {
                if (uploadGroup.Id < 0)
                {
                    await this.untrackedInspectionSqlLiteRepository.DeleteUntrackedVehicleInspectionGroup(uploadGroup);
                }
                else
                {
                    uploadGroup.IsUpdated = false;

                    await this.untrackedInspectionSqlLiteRepository.SaveUntrackedVehicleInspectionGroupAsync(uploadGroup);
                }
            }

            foreach (var untrackedInspectionUpload in INSTASyncModel.UntrackedInspectionUploads)
            {
                if (untrackedInspectionUpload.UntrackedInspection != null)
                {
                    if (untrackedInspectionUpload.UntrackedInspection.Id < 0)
                    {
                        // The master row is deleted first, then all of its details by the same
                        // inspection id.
                        await this.untrackedInspectionSqlLiteRepository.DeleteUntrackedInspection(untrackedInspectionUpload.UntrackedInspection);
                        await this.untrackedInspectionSqlLiteRepository.DeleteUntrackedInspectionDetails(untrackedInspectionUpload.UntrackedInspection.Id);
                    }
                    else
                    {
                        untrackedInspectionUpload.UntrackedInspection.IsUpdated = false;

                        await this.untrackedInspectionSqlLiteRepository.UpdateUntrackedInspection(untrackedInspectionUpload.UntrackedInspection);

                        // Each detail of a server-known inspection follows the same rule: negative
                        // ids are deleted, all others are updated in place.
                        foreach (var inspectionDetail in untrackedInspectionUpload.UntrackedInspection.Details)
                        {
                            if (inspectionDetail.Id < 0)
                            {
                                await this.untrackedInspectionSqlLiteRepository.DeleteUntrackedInspectionDetail(inspectionDetail);
                            }
                            else
                            {
                                await this.untrackedInspectionSqlLiteRepository.UpdateUntrackedInspectionDetail(inspectionDetail);
                            }
                        }
                    }
                }
            }

        }
    }
}
