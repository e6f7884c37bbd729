using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class UnSyncPhotoSqlLiteRepository : BaseSqlLiteRepository, IUnSyncPhotoSqlLiteRepository
    {
        /// <summary>
        /// Deletes the unsynced photo.
        /// </summary>
        /// <returns>The delete task.</returns>
        /// <param name="unSyncPhoto">unsynced photo to be deleted.</param>
        public async Task DeleteUnSyncPhotoAsync(UnSyncPhoto unSyncPhoto)
        {
            var asyncConnection = await VerifyTableAndGetConnection<UnSyncPhoto>();
            // The row to remove is matched by the primary key of the passed photo.
            await asyncConnection.DeleteAsync(unSyncPhoto);
        }

        /// <summary>
        /// Gets the all photos that needs a sync up.
        /// </summary>
        /// <returns>The all photos that needs a sync up.</returns>
        [Obsolete("This functionality will remove after new photo sync implementation")]
        public async Task<IEnumerable<UnSyncPhoto>> GetAllUnSyncPhotosAsync()
        {
            var asyncConnection = await VerifyTableAndGetConnection<UnSyncPhoto>();
            // Only rows with IsUpdated set are returned; a saved photo whose flag is false stays
            // in the table but never appears here. An empty table gives an empty list.
            var upsyncPhotos = await asyncConnection.Table<UnSyncPhoto>().Where(upsyncPhoto => upsyncPhoto.IsUpdated).ToListAsync();
            return upsyncPhotos;
        }

        /// <summary>
        /// Determines if there are any unsynced photo.
        /// </summary>
        /// <returns><c> true</c>if there are unsynced photos <c> false</c> if there are no unsynced photos .</returns>
        public async Task<bool> IsSyncUpRequiredAsync()
        {
            var asyncConnection = await VerifyTableAndGetConnection<UnSyncPhoto>();
            // Uses the same IsUpdated filter as GetAllUnSyncPhotosAsync, so this answers true
            // exactly when that list would be non-empty; the count runs in the database instead of
            // loading rows.
            var unSyncedPhotosCount = await asyncConnection.Table<UnSyncPhoto>().CountAsync(upsyncPhoto => upsyncPhoto.IsUpdated);
            return unSyncedPhotosCount > 0;
        }

        /// <summary>
        /// Saves the photo Async.
        /// </summary>
        /// <returns>The save task.</returns>
        /// <param name="unSyncPhoto">The unsynced photo</param>
        public async Task SaveUnSyncPhoto(UnSyncPhoto unSyncPhoto)
        {
            var asyncConnection = await VerifyTableAndGetConnection<UnSyncPhoto>();
            // Insert, not replace: saving the same photo twice adds a second row or fails on a
            // primary key clash, depending on how UnSyncPhoto is keyed.
            await asyncConnection.InsertAsync(unSyncPhoto);
        }
    }
}
