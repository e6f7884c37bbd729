/*
 * Declares an awaitable contract to save one UnSyncPhoto, process stored photos with no arguments,
 * and report whether sync-up is required.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IUnSyncPhotoService
    {
        Task SaveUnSyncPhotoAsync(UnSyncPhoto unSyncPhoto);
        Task ProcessUnsyncPhotosAsync();
        Task<bool> IsSyncUpRequiredAsync();
    }
}
