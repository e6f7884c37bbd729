/*
 * Declares asynchronous handling of unsynchronised PhotoUploadLog entries and a check for whether
 * a sync-up is needed.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IPhotoUploadService
    {
        Task UpdateUnSyncPhotoAsync(PhotoUploadLog unSyncPhoto);

        Task<List<PhotoUploadLog>> ProcessUnsyncPhotosAsync();
        Task<List<PhotoUploadLog>> GetAllUnSyncPhotosProcessingAsync();
        /// <summary>
        /// This overload takes a TransactionSurrogateId and returns a plain Task instead of the log
        /// list.
        /// </summary>
        Task ProcessUnsyncPhotosAsync(string TransactionSurrogateId);
        Task<bool> IsSyncUpRequiredAsync();
    }
}
