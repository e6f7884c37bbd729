/*
 * Declares the up-sync contract: uploading a stream under a file name, checking for unsynced data,
 * and creating, updating and reading UpSyncLog records by Guid id or by state.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.IO;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IUpSyncService
    {
        Task<string> UploadUnsyncData(Stream fileStream, string fileName);

        Task<bool> CheckForUnsyncDataAsync();

        /// <summary>
        /// Initialize and UpSyncResponse each return an UpSyncLog task, so callers work with the
        /// returned log.
        /// </summary>
        Task<UpSyncLog> Initialize(UpSyncLog upSyncLog, Stream stream);

        Task<UpSyncLog> UpSyncResponse(UpSyncLog upSyncLog);

        Task CreateUpSyncLog(UpSyncLog upSyncLog);

        Task UpdateUpSyncLog(UpSyncLog upSyncLog);

        Task<UpSyncLog> GetUpSyncLogByProcessing();

        Task<UpSyncLog> GetUpSyncLogByInitialize();

        Task<UpSyncLog> GetUpSyncLogById(System.Guid id);
    }
}
