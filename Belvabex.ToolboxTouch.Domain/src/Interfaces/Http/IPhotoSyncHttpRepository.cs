using System.Threading.Tasks;

using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    /// <summary>
    /// Uploads a single photo that has not yet been synced.
    /// </summary>
    public interface IPhotoSyncHttpRepository
    {
        /// <summary>
        /// Photos the synchronize.
        /// </summary>
        /// <param name="unSyncPhoto">The un synchronize photo.</param>
        /// <param name="stream">The photo stream.</param>
        /// <returns>PhotoUploadLog.</returns>
        Task<PhotoUploadLog> PhotoSync(PhotoUploadLog unSyncPhoto, System.IO.Stream stream);
    }
}
