using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    /// <summary>
    /// Contract for the local log of photos that still have to be uploaded; each entry is keyed by
    /// a transaction surrogate id.
    /// </summary>
    public interface IPhotoSyncSqlLiteRepository
    {
        /// <summary>
        /// Save unsyncable photo
        /// </summary>
        /// <param name="unSyncPhoto">Amazon Client unprocessable photo</param>
        /// <returns></returns>
        Task SaveUnSyncPhoto(PhotoUploadLog unSyncPhoto);

        /// <summary>
        /// Retrieve all unsynced photo
        /// </summary>
        Task<List<PhotoUploadLog>> GetAllUnSyncPhotosAsync();

        /// <summary>
        /// Retrieve all unsynced photo 
        /// With processing status enabled
        /// </summary>
        Task<List<PhotoUploadLog>> GetAllUnSyncPhotosProcessingAsync();
       
        /// <summary>
        ///Retrieve Single unsynced photo
        /// </summary>
        /// <param name="TransactionSurrogateId">Transaction id</param>
        Task<PhotoUploadLog> GetUnSyncPhotoByTransactionSurrogateIdAsync(string TransactionSurrogateId);

        /// <summary>
        /// Delete unsynced photo
        /// </summary>
        /// <param name="TransactionSurrogateId">transaction id</param>
        Task DeleteUnSyncPhotoByTransactionSurrogateIdAsync(string TransactionSurrogateId);
        /// <summary>
        /// Is SyncUp Photo Require
        /// </summary>
        Task<bool> IsSyncUpRequiredAsync();
    }
}
