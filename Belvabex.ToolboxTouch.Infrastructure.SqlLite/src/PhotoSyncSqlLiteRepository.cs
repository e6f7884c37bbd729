/*
 * Keeps a local log of photo uploads in SQLite, keyed by a status string and a transaction
 * surrogate id. Entries whose Status is the Initialize enum name count as waiting to sync, and
 * those marked Processing as in flight. Saves insert or update by Id, and deletes go by
 * transaction surrogate id. All calls use the shared SqlConnection directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class PhotoSyncSqlLiteRepository : BaseSqlLiteRepository, IPhotoSyncSqlLiteRepository
    {
        /// <summary>
        /// Status is stored as the enum member's name, so queries compare against the string, which
        /// is built once per repository instance.
        /// </summary>
        private readonly string initialize = PhotoUplodStatus.Initialize.ToString();
        public async Task<List<PhotoUploadLog>> GetAllUnSyncPhotosAsync()
        {
            var unSyncPhotos = await SqlConnection.Table<PhotoUploadLog>().Where(upsyncPhoto => upsyncPhoto.Status == initialize).ToListAsync();
            return unSyncPhotos;
        }

        public async Task<List<PhotoUploadLog>> GetAllUnSyncPhotosProcessingAsync()
        {
            // Built per call, unlike the Initialize string held in a field.
            string processingStatus = PhotoUplodStatus.Processing.ToString();
            var unSyncPhotos = await SqlConnection.Table<PhotoUploadLog>().Where(upsyncPhoto => upsyncPhoto.Status == processingStatus).ToListAsync();
            return unSyncPhotos;
        }

        public async Task<PhotoUploadLog> GetUnSyncPhotoByTransactionSurrogateIdAsync(string TransactionSurrogateId)
        {
            // Only an entry still in Initialize status matches; an entry already processing yields
            // null.
            var unSyncPhoto = await SqlConnection.Table<PhotoUploadLog>().FirstOrDefaultAsync(upsyncPhoto => upsyncPhoto.Status == initialize && upsyncPhoto.TransactionSurrogateId == TransactionSurrogateId);
            return unSyncPhoto;
        }

        public async Task<bool> IsSyncUpRequiredAsync()
        {
            var photoCount = await SqlConnection.Table<PhotoUploadLog>().CountAsync(upsyncPhoto => upsyncPhoto.Status == initialize);
            // True as soon as one pending entry exists.
            return photoCount > 0;
        }

        public async Task SaveUnSyncPhoto(PhotoUploadLog unSyncPhoto)
        {
            // The lookup by Id decides between insert and update, so saving the same Id twice
            // updates instead of adding a second row.
            var photoItem = await SqlConnection.Table<PhotoUploadLog>().FirstOrDefaultAsync(upsyncPhoto => upsyncPhoto.Id == unSyncPhoto.Id);

            if (photoItem == null)
            {
                await SqlConnection.InsertAsync(unSyncPhoto);
            }
            else
            {
                await SqlConnection.UpdateAsync(unSyncPhoto);
            }
        }

        public async Task DeleteUnSyncPhotoByTransactionSurrogateIdAsync(string TransactionSurrogateId)
        {
            // Matches on the surrogate id whatever the status, and only the first matching entry
            // is deleted; no match does nothing.
            var photoItem = await SqlConnection.Table<PhotoUploadLog>().FirstOrDefaultAsync(upsyncPhoto => upsyncPhoto.TransactionSurrogateId == TransactionSurrogateId);

            if (photoItem != null)
            {
                await SqlConnection.DeleteAsync(photoItem);
            }
        }
    }
}
