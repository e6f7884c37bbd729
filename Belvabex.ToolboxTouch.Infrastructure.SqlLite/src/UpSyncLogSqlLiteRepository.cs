/*
 * Looks up and saves upload-sync log rows in SQLite, by id or by status. Status is stored as text,
 * so each status lookup compares against the name of an UpSyncLogStatus value.
 */
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class UpSyncLogSqlLiteRepository : BaseSqlLiteRepository, IUpSyncLogSqlLiteRepository
    {
        public async Task<UpSyncLog> GetUpSyncLogById(Guid id)
        {
            return await SqlConnection.Table<UpSyncLog>().FirstOrDefaultAsync(x => x.Id == id);
        }

        /// <summary>
        /// No ordering is given, so if several logs are in Initialize, which one is returned is not
        /// fixed here.
        /// </summary>
        public async Task<UpSyncLog> GetUpSyncLogByInitialize()
        {
            // The enum name goes into a local first, so the query compares the Status column with
            // a plain string.
            var initialize = UpSyncLogStatus.Initialize.ToString();
            return await SqlConnection.Table<UpSyncLog>().FirstOrDefaultAsync(x => x.Status == initialize);
        }

        public async Task<UpSyncLog> GetUpSyncLogByProcessing()
        {
            var processing = UpSyncLogStatus.Processing.ToString();
            var initialize = UpSyncLogStatus.Initialize.ToString();
            var accept = UpSyncLogStatus.Accept.ToString();
            // Like the other lookups, gives null when no log is in Processing, Initialize or Accept
            // (as on a new install, where the table is empty).
            return await SqlConnection.Table<UpSyncLog>().FirstOrDefaultAsync(x => x.Status == processing || x.Status == initialize || x.Status == accept);
        }

        /// <summary>
        /// Upserts by Id: one read decides between InsertAsync for a new Id and UpdateAsync for an
        /// existing one, as two separate calls.
        /// </summary>
        public async Task InsertOrUpdateUpSyncLog(UpSyncLog upSyncLog)
        {
            if (await SqlConnection.Table<UpSyncLog>().FirstOrDefaultAsync(x => x.Id == upSyncLog.Id) == null)
            {
                await SqlConnection.InsertAsync(upSyncLog);
            }
            else
            {
                await SqlConnection.UpdateAsync(upSyncLog);
            }
        }
    }
}
