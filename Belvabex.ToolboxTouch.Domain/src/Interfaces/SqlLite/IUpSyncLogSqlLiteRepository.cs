/*
 * Reads and writes UpSyncLog records keyed by Guid: fetch one by id, insert or update one, and
 * fetch a single log by processing or initialize state.
 */
using System;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IUpSyncLogSqlLiteRepository
    {
        Task<UpSyncLog> GetUpSyncLogById(Guid id);

        Task InsertOrUpdateUpSyncLog(UpSyncLog upSyncLog);

        Task<UpSyncLog> GetUpSyncLogByProcessing();

        Task<UpSyncLog> GetUpSyncLogByInitialize();
    }
}
