/*
 * Keeps photos awaiting sync: save or delete one UnSyncPhoto, list all of them, and check through
 * a bool whether a sync-up is required.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IUnSyncPhotoSqlLiteRepository
    {
        Task SaveUnSyncPhoto(UnSyncPhoto unSyncPhoto);
        Task DeleteUnSyncPhotoAsync(UnSyncPhoto unSyncPhoto);
        Task<bool> IsSyncUpRequiredAsync();
        Task<IEnumerable<UnSyncPhoto>> GetAllUnSyncPhotosAsync();
    }
}
