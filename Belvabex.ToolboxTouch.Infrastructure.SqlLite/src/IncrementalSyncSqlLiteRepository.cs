/*
 * Keeps track, in local SQLite tables, of when each table was last downloaded. A timestamp can be
 * kept for a table as a whole, for a table and fleet id in IncrementalSync rows, or for a table
 * and vehicle id in DownSyncLog rows. Every method first calls VerifyTableAndGetConnection for the
 * entity it uses and then reads or writes through that connection. Readers return an empty string
 * or an empty list when no row matches. Writers look for a matching row, change it in place if
 * found and insert a new one if not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class IncrementalSyncSqlLiteRepository : BaseSqlLiteRepository, IIncrementalSyncSqlLiteRepository
    {
        public async Task<string> GetLastDownloadByFleetId(int fleetId, string tableName)
        {
            var connection = await VerifyTableAndGetConnection<IncrementalSync>();
            // The marker "FLEETID" must match as well as the table name and fleet id, so a
            // table-wide row with the same table name is not returned here.
            List<IncrementalSync> incrementalSyncs = await connection.Table<IncrementalSync>().Where(x => x.TableName == tableName && x.BasedOn == "FLEETID" && x.RowId == fleetId).ToListAsync();

            // Any has already confirmed that a row exists, so FirstOrDefault here returns the
            // first matching row.
            if (incrementalSyncs.Any())
                return incrementalSyncs.FirstOrDefault().LastDownload;

            return string.Empty;
        }

        public async Task<string> GetLastDownloadByTableName(string tableName)
        {
            var connection = await VerifyTableAndGetConnection<IncrementalSync>();
            // This filters only by table name, so rows marked "FLEETID" for the same table can
            // match too, unlike UpdateLastDownloadByTableName, which only touches rows whose
            // BasedOn is null.
            List<IncrementalSync> incrementalSyncs = await connection.Table<IncrementalSync>().Where(x => x.TableName == tableName).ToListAsync();

            if (incrementalSyncs.Any())
                return incrementalSyncs.FirstOrDefault().LastDownload;

            return string.Empty;
        }

        public async Task<List<int>> GetAllTrackedTireFleetId(string tableName)
        {
            var connection = await VerifyTableAndGetConnection<IncrementalSync>();
            // This returns the RowId of every row for the table whatever its BasedOn value; for
            // rows written by the fleet methods, RowId holds the fleet id.
            List<IncrementalSync> incrementalSyncs = await connection.Table<IncrementalSync>().Where(x => x.TableName == tableName).ToListAsync();

            if (incrementalSyncs.Any())
                return incrementalSyncs.Select(x => x.RowId).ToList();

            return new List<int>();
        }

        public async Task<string> GetLastDownloadByVehicleId(int vehicleId, string tableName)
        {
            var connection = await VerifyTableAndGetConnection<DownSyncLog>();
            // DownSyncLog keeps LastDownload as a DateTime, as the vehicle updater below assigns
            // it, so the value is converted and formatted with DateString before being returned as
            // a string.
            List<DownSyncLog> incrementalSyncs = await connection.Table<DownSyncLog>().Where(x => x.TableName == tableName && x.BasedOn == "VEHICLEID" && x.VehicleId == vehicleId).ToListAsync();

            if (incrementalSyncs.Any())
                return Convert.ToDateTime(incrementalSyncs.FirstOrDefault().LastDownload).DateString();

            return string.Empty;
        }

        /// <summary>
        /// The caller's timestamp string is stored exactly as given, with no parsing or formatting.
        /// </summary>
        public async Task UpdateLastDownloadByFleetIdForVehicle(int fleetId, string tableName, string lastdate)
        {
            var connection = await VerifyTableAndGetConnection<IncrementalSync>();
            IncrementalSync incrementalSyncRecord = await connection.Table<IncrementalSync>().FirstOrDefaultAsync(x => x.TableName == tableName && x.BasedOn == "FLEETID" && x.RowId == fleetId);

            if (incrementalSyncRecord != null)
            {
                incrementalSyncRecord.LastDownload = lastdate;
                await connection.UpdateAsync(incrementalSyncRecord);
            }
            else
            {
                incrementalSyncRecord = new IncrementalSync
                {
                    LastDownload = lastdate,
                    RowId = fleetId,
                    BasedOn = "FLEETID",
                    TableName = tableName
                };

                await connection.InsertAsync(incrementalSyncRecord);
            }
        }

        /// <summary>
        /// This works like UpdateLastDownloadByFleetIdForVehicle, except that the stamp comes from
        /// Utility.GetUpdatedDateTime instead of the caller.
        /// </summary>
        public async Task UpdateLastDownloadByFleetId(int fleetId, string tableName)
        {
            var connection = await VerifyTableAndGetConnection<IncrementalSync>();
            IncrementalSync incrementalSyncRecord = await connection.Table<IncrementalSync>().FirstOrDefaultAsync(x => x.TableName == tableName && x.BasedOn == "FLEETID" && x.RowId == fleetId);

            if (incrementalSyncRecord != null)
            {
                incrementalSyncRecord.LastDownload = Utility.GetUpdatedDateTime();
                await connection.UpdateAsync(incrementalSyncRecord);
            }
            else
            {
                incrementalSyncRecord = new IncrementalSync
                {
                    LastDownload = Utility.GetUpdatedDateTime(),
                    RowId = fleetId,
                    BasedOn = "FLEETID",
                    TableName = tableName
                };

                await connection.InsertAsync(incrementalSyncRecord);
            }
        }

        public async Task UpdateLastDownloadByTableName(string tableName, string lastDownload = null)
        {
            var connection = await VerifyTableAndGetConnection<IncrementalSync>();
            // Only rows with a null BasedOn match, so fleet-keyed rows for the same table are
            // never overwritten here.
            IncrementalSync incrementalSyncRecord = await connection.Table<IncrementalSync>().FirstOrDefaultAsync(x => x.TableName == tableName && x.BasedOn == null);

            if (incrementalSyncRecord != null)
            {
                // The ?? operator checks only for null, so a null lastDownload falls back to
                // Utility.GetUpdatedDateTime while an empty string is stored as it is.
                incrementalSyncRecord.LastDownload = lastDownload ?? Utility.GetUpdatedDateTime();
                await connection.UpdateAsync(incrementalSyncRecord);
            }
            else
            {
                // The new row sets no BasedOn, so it stays null and a later call with the same
                // table name finds and updates this row.
                incrementalSyncRecord = new IncrementalSync
                {
                    LastDownload = lastDownload ?? Utility.GetUpdatedDateTime(),
                    TableName = tableName
                };
                await connection.InsertAsync(incrementalSyncRecord);
            }
        }

        public async Task UpdateLastDownloadByVehicleId(int vehicleId, string tableName)
        {
            var connection = await VerifyTableAndGetConnection<DownSyncLog>();
            DownSyncLog incrementalSyncRecord = await connection.Table<DownSyncLog>().FirstOrDefaultAsync(x => x.TableName == tableName && x.BasedOn == "VEHICLEID" && x.VehicleId == vehicleId);

            if (incrementalSyncRecord != null)
            {
                // Utility.GetUpdatedDateTime returns a string, which is parsed back into a
                // DateTime for the DownSyncLog column; the parse uses the current culture.
                incrementalSyncRecord.LastDownload = Convert.ToDateTime(Utility.GetUpdatedDateTime());
                await connection.UpdateAsync(incrementalSyncRecord);
            }
            else
            {
                incrementalSyncRecord = new DownSyncLog
                {
                    LastDownload = Convert.ToDateTime(Utility.GetUpdatedDateTime()),
                    VehicleId = vehicleId,
                    BasedOn = "VEHICLEID",
                    TableName = tableName
                };

                await connection.InsertAsync(incrementalSyncRecord);
            }
        }

        public async Task<IncrementalSync> GetIncrementalSync(string tableName)
        {
            var connection = await VerifyTableAndGetConnection<IncrementalSync>();
            // This matches any row with this table name, whatever its BasedOn value, and returns
            // null when there is none.
            IncrementalSync task = await connection.Table<IncrementalSync>().FirstOrDefaultAsync(x => x.TableName == tableName);
            return task;
        }
    }
}
