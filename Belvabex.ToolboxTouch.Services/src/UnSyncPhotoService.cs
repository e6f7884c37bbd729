/*
 * Uploads photos queued in a local SQLite store and removes each queued entry once its upload
 * succeeds or can never succeed. ProcessUnsyncPhotosAsync reads every queued photo and picks an
 * upload service by the entry's TableName. It deletes the entry when that service reports success,
 * or when the file or record id is unusable. SaveUnSyncPhotoAsync adds entries to the queue, and
 * IsSyncUpRequiredAsync asks the repository whether a sync is needed.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Services
{
    public class UnSyncPhotoService : IUnSyncPhotoService
    {
        /// <summary>
        /// These three services are not injected through the constructor. They stay null until
        /// ProcessUnsyncPhotosAsync resolves them from the MvvmCross container, and only that
        /// method uses them.
        /// </summary>
        private IUntrackedInspectionService untrackedInspectionService;
        private ITrackedTireService trackedTireService;
        private IScrappedInspectionService scrappedInspectionService;
        private readonly IUnSyncPhotoSqlLiteRepository unSyncPhotoSqlLiteRepository;
        private readonly IAnalyticsService analyticsService;

        public UnSyncPhotoService(IUnSyncPhotoSqlLiteRepository unSyncPhotoSqlLiteRepository, IAnalyticsService analyticsService)
        {
            this.unSyncPhotoSqlLiteRepository = unSyncPhotoSqlLiteRepository;
            this.analyticsService = analyticsService;
        }

        public async Task<bool> IsSyncUpRequiredAsync()
        {
            return await unSyncPhotoSqlLiteRepository.IsSyncUpRequiredAsync();
        }

        [System.Obsolete("This functionality will remove after new photo sync implementation")]
        public async Task ProcessUnsyncPhotosAsync()
        {
            // These are resolved on every call rather than in the constructor, so the container
            // must have them registered by the time a sync runs.
            untrackedInspectionService = MvvmCross.Mvx.IoCProvider.Resolve<IUntrackedInspectionService>();
            trackedTireService = MvvmCross.Mvx.IoCProvider.Resolve<ITrackedTireService>();
            scrappedInspectionService = MvvmCross.Mvx.IoCProvider.Resolve<IScrappedInspectionService>();

            var allUnSyncPhotos = await unSyncPhotoSqlLiteRepository.GetAllUnSyncPhotosAsync();
            foreach (var unSyncPhoto in allUnSyncPhotos)
            {
                try
                {
                    bool shouldRemoved = false;
                    // A TableName that matches no case leaves shouldRemoved false, so the entry
                    // stays queued for the next run.
                    switch (unSyncPhoto.TableName)
                    {
                        case Constants.TableName.UntrackedInspectionDetails:
                            shouldRemoved = await untrackedInspectionService.UploadInspectionDetailPhotoAsync(unSyncPhoto.RecordId, unSyncPhoto.ImagePath);
                            break;
                        case Constants.TableName.ScrappedInspectionPhoto:
                            // A missing image file can never be uploaded, so the entry is dropped
                            // rather than retried forever. A RecordId that int.Parse rejects goes
                            // to the outer catch, which logs it and keeps the entry.
                            try
                            {
                                shouldRemoved = await scrappedInspectionService.UploadScrappedInspectionPhotoAsync(int.Parse(unSyncPhoto.RecordId), unSyncPhoto.ImagePath);
                            }
                            catch (System.IO.FileNotFoundException)
                            {
                                shouldRemoved = true;
                            }
                            break;
                        case Constants.TableName.TrackedTire:
                            // Unlike the other integer cases, a non-numeric RecordId here counts
                            // as unrecoverable, so the entry is deleted.
                            if (int.TryParse(unSyncPhoto.RecordId, out int trackedTireId))
                            {
                                shouldRemoved = await trackedTireService.UploadTrackedTirePhotoAsync(trackedTireId, unSyncPhoto.ImagePath);
                            }
                            else
                            {
                                shouldRemoved = true;
                            }
                            break;
                        case Constants.TableName.TrackedTireInspectionPhoto:
                            try
                            {
                                shouldRemoved = await trackedTireService.UploadTrackedTireInspectionPhotoAsync(int.Parse(unSyncPhoto.RecordId), unSyncPhoto.ImagePath);
                            }
                            catch (System.IO.FileNotFoundException)
                            {
                                shouldRemoved = true;
                            }
                            break;
                    }
                    // When an upload service returns false, the entry is kept for a later run.
                    if (shouldRemoved)
                    {
                        await unSyncPhotoSqlLiteRepository.DeleteUnSyncPhotoAsync(unSyncPhoto);
                    }
                }
                catch (Domain.Exceptions.NoInternetConnectionException)
                {
                    // A lost connection aborts the whole loop and leaves the remaining photos
                    // queued untouched. Any other error is only logged, and the loop moves on to
                    // the next photo.
                    throw;
                }
                catch (System.Exception ex)
                {
                    analyticsService.TrackError(ex, null);
                }
            }
        }

        public async Task SaveUnSyncPhotoAsync(UnSyncPhoto unSyncPhoto)
        {
            await unSyncPhotoSqlLiteRepository.SaveUnSyncPhoto(unSyncPhoto);
        }
    }
}
