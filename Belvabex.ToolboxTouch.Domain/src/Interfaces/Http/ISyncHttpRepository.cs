/*
 * Declares the upload side of syncing: unsynced data sent as a named stream, an UpSyncLog
 * initialize call carrying a stream, and a response call taking only the log.
 */
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    public interface ISyncHttpRepository
    {
        /// <summary>
        /// Uploads the unsync data.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>string.</returns>
        Task<string> UploadUnsyncData(System.IO.Stream stream, string fileName);

        Task<UpSyncLog> Initialize(UpSyncLog upSyncLog, System.IO.Stream stream);

        Task<UpSyncLog> UpSyncResponse(UpSyncLog upSyncLog);
    }
}
