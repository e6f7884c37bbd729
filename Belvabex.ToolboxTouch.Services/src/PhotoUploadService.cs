/*
 * Uploads photos that are logged locally but not yet synced. Their records are read from a SQLite
 * repository, each file is opened through PCLStorage, and the file is sent through the HTTP
 * repository. The batch entry point and the single-record entry point both go through
 * ProcessPhotoUpload. That method checks network connectivity again before each photo. It then
 * saves each upload result back to the local log, or sets UploadFailed status when the file cannot
 * be opened. On iOS, GetFileName rebuilds the stored path under the documents folder before the
 * file is opened. Lack of connectivity is reported by throwing NoInternetConnectionException, not
 * by a return value.
 */
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using PCLStorage;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Services
{
    public class PhotoUploadService : IPhotoUploadService
    {
        private readonly IPhotoSyncHttpRepository photoSyncHttpRepository;
        private readonly IPhotoSyncSqlLiteRepository photoSyncSqlLiteRepository;
        private readonly IAnalyticsService analyticsService;
        private readonly IPlatformService platformService;

        public PhotoUploadService(IPhotoSyncSqlLiteRepository photoSyncSqlLiteRepository,
            IPhotoSyncHttpRepository photoSyncHttpRepository, IAnalyticsService analyticsService,
            IPlatformService platformService)
        {
            this.photoSyncSqlLiteRepository = photoSyncSqlLiteRepository;
            this.photoSyncHttpRepository = photoSyncHttpRepository;
            this.analyticsService = analyticsService;
            this.platformService = platformService;
        }

        public async Task<bool> IsSyncUpRequiredAsync()
        {
            return await photoSyncSqlLiteRepository.IsSyncUpRequiredAsync();
        }

        public async Task<List<PhotoUploadLog>> GetAllUnSyncPhotosProcessingAsync()
        {
            return await photoSyncSqlLiteRepository.GetAllUnSyncPhotosProcessingAsync();
        }

        public async Task<List<PhotoUploadLog>> ProcessUnsyncPhotosAsync()
        {
            // Pending records are read before the connectivity check, so they are fetched even
            // when the method then throws for being offline.
            List<PhotoUploadLog> unsyncPhotos = await photoSyncSqlLiteRepository.GetAllUnSyncPhotosAsync();
            if (await platformService.IsConnectedToNetwork())
            {
                var values = new Dictionary<string, string>();
                // When connected, a PhotoUpload event with the count is always tracked. A null or
                // empty list returns null, not an empty list.
                if (unsyncPhotos == null || unsyncPhotos.Count == 0)
                {
                    values.Add("Count", "0");
                    analyticsService.TrackEvent("PhotoUpload", values);
                    return null;
                }
                else
                {
                    values.Add("Count", unsyncPhotos.Count.ToString());
                    analyticsService.TrackEvent("PhotoUpload", values);
                    return await ProcessPhotoUpload(unsyncPhotos);
                }
            }

            // Reached only when offline, and no analytics event is sent in that case.
            throw new NoInternetConnectionException();
        }

        public async Task ProcessUnsyncPhotosAsync(string TransactionSurrogateId)
        {
            var unSyncPhoto = await
               photoSyncSqlLiteRepository.GetUnSyncPhotoByTransactionSurrogateIdAsync(TransactionSurrogateId);
            // An unknown transaction id is a silent no-op. For a found record the upload result
            // list is discarded.
            if (unSyncPhoto == null)
            {
                return;
            }

            var photoList = new List<PhotoUploadLog>();
            photoList.Add(unSyncPhoto);

            await ProcessPhotoUpload(photoList);
        }

        public async Task UpdateUnSyncPhotoAsync(PhotoUploadLog unSyncPhoto)
        {
            //This call will update the record if already exist.
            await photoSyncSqlLiteRepository.SaveUnSyncPhoto(unSyncPhoto);
        }

        private async Task<Stream> GetPhotoStreamAsync(PhotoUploadLog unSyncPhoto)
        {
            // A missing file name gives null, which ProcessPhotoUpload treats like a missing file
            // and marks UploadFailed.
            if (string.IsNullOrEmpty(unSyncPhoto.FileName))
            {
                return null;
            }

            string fileName = unSyncPhoto.FileName;

            // On iOS the stored absolute path is rebuilt under the current documents folder. Other
            // platforms look the file up by the stored path unchanged.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
            {
                fileName = GetFileName(unSyncPhoto.FileName);
            }

            IFile file = await FileSystem.Current.GetFileFromPathAsync(fileName);
            // The event records the stored path, the path actually looked up and the record id, so
            // found and not-found cases can be compared.
            var photoProperties = new Dictionary<string, string> { { "FileName", unSyncPhoto.FileName }, { "Replace", fileName }, { "Id", unSyncPhoto.Id } };
            if (file != null)
            {
                // The opened read stream is returned to ProcessPhotoUpload, which hands it to the
                // HTTP repository.
                Stream stream = await file.OpenAsync(PCLStorage.FileAccess.Read);
                analyticsService.TrackEvent("FileFound", photoProperties);
                return stream;
            }
            else
            {
                analyticsService.TrackEvent("FileNotFound", photoProperties);
            }
            return null;
        }

        private string GetFileName(string fileName)
        {
            var rootFolder = string.Empty;
            var finalPath = string.Empty;
            // Takes the text after the last "/", so ".../TrackerInspectionPhotos/a.jpg" gives
            // "a.jpg". With no slash, LastIndexOf returns -1 and the whole string is kept.
            var filenameAndExtension = fileName.Substring(fileName.LastIndexOf("/") + 1);
            // These are case-sensitive substring tests tried in order. "ScrappedInspectionPhotos",
            // "TestTrackedTireInspectionPhotos" and "TrackerInspectionPhotos" all contain
            // "InspectionPhotos", so they must be checked before that last branch. If none
            // matches, rootFolder stays empty.
            if (fileName.Contains("ScrappedInspectionPhotos"))
            {
                rootFolder = "ScrappedInspectionPhotos";
            }
            else if (fileName.Contains("untrackedinspectiondetails"))
            {
                rootFolder = "untrackedinspectiondetails";
            }
            else if (fileName.Contains("TestTrackedTireInspectionPhotos"))
            {
                rootFolder = "TestTrackedTireInspectionPhotos";
            }
            else if (fileName.Contains("TrackerInspectionPhotos"))
            {
                rootFolder = "TrackerInspectionPhotos";
            }
            else if (fileName.Contains("InspectionPhotos"))
            {
                rootFolder = "InspectionPhotos";
            }

            // A path such as ".../temp/images/InspectionPhotos/a.jpg" becomes
            // "temp/images/InspectionPhotos/a.jpg". Without "temp/images" it would be just
            // "InspectionPhotos/a.jpg". The result is then joined to MyDocuments.
            if (fileName.Contains("temp/images"))
            {
                finalPath = "temp/images/" + rootFolder + "/" + filenameAndExtension;
            }
            else
            {
                finalPath = rootFolder + "/" + filenameAndExtension;
            }

            return Path.Combine(System.Environment.GetFolderPath(
                                 System.Environment.SpecialFolder.MyDocuments), finalPath);
        }

        private async Task<List<PhotoUploadLog>> ProcessPhotoUpload(List<PhotoUploadLog> unsyncPhotos)
        {
            // Only photos that were opened and sent go into the returned list. Photos that could
            // not be opened are saved as failed but not returned.
            var photoUploadLogResult = new List<PhotoUploadLog>();
            foreach (var photo in unsyncPhotos)
            {
                // Connectivity is rechecked for every photo. Losing it mid-batch throws: earlier
                // photos stay uploaded and saved, and later ones are left untouched.
                if (await platformService.IsConnectedToNetwork())
                {
                    var photoStream = await GetPhotoStreamAsync(photo);

                    if (photoStream != null)
                    {
                        PhotoUploadLog photoUploadResult = await photoSyncHttpRepository.PhotoSync(photo, photoStream);
                        // The log returned by the HTTP repository is what gets saved, replacing
                        // the local record through SaveUnSyncPhoto's update-if-exists behavior.
                        await UpdateUnSyncPhotoAsync(photoUploadResult);
                        photoUploadLogResult.Add(photoUploadResult);
                    }
                    else
                    {
                        photo.Status = PhotoUplodStatus.UploadFailed.ToString();
                        await UpdateUnSyncPhotoAsync(photo);
                    }
                }
                else
                {
                    throw new NoInternetConnectionException();
                }
            }

            return photoUploadLogResult;
        }
    }
}
