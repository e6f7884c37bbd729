/*
 * Reads and writes fleet, account manager, tracked tire status, permission setting and performance
 * tracking rows in the local SQLite store. Each method first calls a
 * VerifyTable(s)AndGetConnection helper with the entity types it touches, then uses that
 * connection. Saves either upsert rows or delete matching rows and then write the new ones, and
 * each delete is awaited before the write. The performance tracking saves hand their rows to
 * SaveGenericTable, and the history save first removes local rows for the tires being synced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Comparer;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.QueryModels;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class FleetSqlLiteRepository : BaseSqlLiteRepository, IFleetSqlLiteRepository
    {
        /// <summary>
        /// Gets the fleets by test instruction identifier.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task<List<Fleet>> GetFleetsByTestInstructionId(int testInstructionId)
        {
            // Any exception in this method, including a connection or query failure, makes it
            // return null rather than an empty list.
            try
            {
                var dbConection = await VerifyTablesAndGetConnection<Fleet, TestInstructionFitment>();

                var fleetsTemp = await dbConection.Table<Fleet>().ToListAsync();
                var testInstructionFittments = await dbConection.Table<TestInstructionFitment>().ToListAsync();

                // The join runs in memory over both full tables. DistinctBy collapses fleets that
                // match more than once; for example, fleet 5 with two fitments for instruction 3
                // comes back once.
                return (from a in fleetsTemp
                        join b in testInstructionFittments
                            on a.Id equals b.FleetId
                        where b.TestInstructionId == testInstructionId
                        select a)
                        .ToList().DistinctBy(a => a.Id).ToList();

            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Saves the fleets in this asynchronous.
        /// </summary>
        /// <param name="fleets">The fleets.</param>
        /// <returns></returns>

        public async Task<int> SaveFleetsAsync(List<Fleet> fleets)
        {
            // Rows are upserted one at a time. The result is the size of the input list, not a
            // count of the rows the database changed.
            var dbConection = await VerifyTableAndGetConnection<Fleet>();

            foreach (var item in fleets)
            {
                await dbConection.InsertOrReplaceAsync(item);
            }
            return fleets.Count;
        }
        /// <summary>
        /// Saves the fleet account managers asynchronous.
        /// </summary>
        /// <param name="fleetAccountManagers">The fleet account managers.</param>
        /// <returns></returns>
        public async Task SaveFleetAccountManagersAsync(List<FleetAccountManager> fleetAccountManagers)
        {
            var dbConection = await VerifyTableAndGetConnection<FleetAccountManager>();

            // Rows flagged IsDeleted are removed from the table by Id instead of being stored.
            var deleteItems = fleetAccountManagers.Where(d => d.IsDeleted).ToList();

            // Each delete is awaited before the insert below starts.
            foreach (var d in deleteItems)
            {
                await dbConection.Table<FleetAccountManager>().DeleteAsync(s => s.Id == d.Id);
            }

            // Except is a set operation, so it drops items that match a deleted item under
            // IdEqualityComparer. It also collapses duplicates among the remaining items to their
            // first occurrence before the batch upsert.
            var fleetAccountManagersTemp = fleetAccountManagers.Except(deleteItems, new IdEqualityComparer());
            await dbConection.InsertOrReplaceAllAsync(fleetAccountManagersTemp);
        }
        /// <summary>
        /// Gets the fleet account managers.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <returns></returns>
        public async Task<IEnumerable<FleetAccountManager>> GetFleetAccountManagers(int fleetId)
        {
            var dbConection = await VerifyTablesAndGetConnection<FleetAccountManager, CompanyUsers>();

            // The query builds the display name "LastName FirstName (CompanyCode)", for example
            // "Doe Jane (ABC)". When CompanyCode is NULL it becomes "Doe Jane " with a trailing
            // space. Only non-deleted rows for the fleet bound to ? are returned. The inner join
            // drops managers that have no matching CompanyUsers row.
            var sql =
                @"SELECT FAM.*, CU.LastName || ' ' || CU.FirstName || ' ' || CASE WHEN CU.CompanyCode IS NULL THEN '' ELSE '(' || CU.CompanyCode || ')' END AS AccountManagerName
                            FROM FleetAccountManager FAM
                            INNER JOIN CompanyUsers CU ON FAM.UserId = CU.UserId
                            WHERE FAM.IsDeleted = 0 AND FAM.FleetId = ?";

            // Each query row is mapped to a FleetAccountManager. The mapping is deferred until the
            // caller enumerates the result.
            return (await dbConection.QueryAsync<FleetAccountManagerQueryModel>(sql, fleetId)).Select(a => a.ToFleetAccountManager());
        }
        /// <summary>
        /// Determines whether the specified user is account manager of fleet.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns>
        ///   <c>true</c> if user specified is the account manager of fleet specified; otherwise, <c>false</c>.
        /// </returns>
        public async Task<bool> IsAccountManager(int fleetId, Guid userId)
        {
            // This returns true only if some row matches both the fleet and the user and is not
            // flagged IsDeleted.
            return await (await VerifyTableAndGetConnection<FleetAccountManager>())
                            .Table<FleetAccountManager>()
                            .FirstOrDefaultAsync(f => f.FleetId == fleetId && f.UserId == userId && !f.IsDeleted) != null;
        }
        /// <summary>
        /// Saves the fleet tracked tire statuses asynchronous.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <param name="fleetTrackedTireStatuses">The fleet tracked tire statuses.</param>
        /// <returns></returns>
        public async Task SaveFleetTrackedTireStatusesAsync(int fleetId, List<FleetTrackedTireStatus> fleetTrackedTireStatuses)
        {
            var dbConection = await VerifyTableAndGetConnection<FleetTrackedTireStatus>();

            // An empty list leaves the stored statuses untouched. Otherwise every stored row for
            // fleetId is deleted before the new list is inserted, so the table holds only the
            // latest set for that fleet.
            if (fleetTrackedTireStatuses.Any())
            {
                await dbConection.Table<FleetTrackedTireStatus>().DeleteAsync(x => x.FleetId == fleetId);
                await dbConection.InsertAllAsync(fleetTrackedTireStatuses);
            }
        }
        /// <summary>
        /// Gets the fleet tracked tire statuses asynchronous.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <returns></returns>
        public async Task<List<FleetTrackedTireStatus>> GetFleetTrackedTireStatusesAsync(int fleetId)
        {
            var dbConnection = await VerifyTableAndGetConnection<FleetTrackedTireStatus>();

            return await dbConnection.Table<FleetTrackedTireStatus>().Where(t => t.FleetId == fleetId).ToListAsync();
        }
        /// <summary>
        /// Gets the country tread depth  unit of measurement by fleet id.
        /// </summary>
        /// <param name="fleetId">The fleet identifier.</param>
        /// <returns></returns>
        public async Task<byte> GetCountryTreadDepthUnitByFleetIdAsync(int fleetId)
        {
            var dbConnection = await VerifyTablesAndGetConnection<Fleet, Country>();

            var fleet = await dbConnection.Table<Fleet>().FirstOrDefaultAsync(x => x.Id == fleetId);

            // This looks up the country through the fleet's CountryId and returns that country's
            // UOMTreadDepth value. It needs both the fleet row and the country row to exist,
            // because both results are dereferenced directly.
            return (await dbConnection.Table<Country>().FirstOrDefaultAsync(x => x.Id == fleet.CountryId)).UOMTreadDepth;
        }

        public async Task<PerformanceTrackingOdometerReading> GetPerformanceTrackingOdometerReadingById(int id)
        {
            // These three lookups return the first matching row, or null when nothing matches.
            return await (await VerifyTableAndGetConnection<PerformanceTrackingOdometerReading>())
                .Table<PerformanceTrackingOdometerReading>()
                .FirstOrDefaultAsync(p => p.Id == id);
        }
        public async Task<PerformanceTrackingTire> GetPerformanceTrackingTireById(int id)
        {
            return await (await VerifyTableAndGetConnection<PerformanceTrackingTire>())
                .Table<PerformanceTrackingTire>()
                .FirstOrDefaultAsync(p => p.Id == id);
        }
        public async Task<PerformanceTrackingInspection> GetPerformanceTrackingInspectionByUntrackedVehicleInspectionDetailId(int untrackedInspectionDetailId)
        {
            return await (await VerifyTableAndGetConnection<PerformanceTrackingInspection>())
                .Table<PerformanceTrackingInspection>()
                .FirstOrDefaultAsync(p => p.UntrackedVehicleInspectionDetailId == untrackedInspectionDetailId);
        }
        /// <summary>
        /// The deleteAll flag is passed through to SaveGenericTable unchanged. The tire and
        /// inspection saves below work the same way.
        /// </summary>
        public Task SavePerformanceTrackingOdometerReadings(IEnumerable<PerformanceTrackingOdometerReading> odometerReadings, bool deleteAll)
        {
            return SaveGenericTable(odometerReadings, deleteAll);
        }
        public Task SavePerformanceTrackingTires(IEnumerable<PerformanceTrackingTire> tires, bool deleteAll)
        {
            return SaveGenericTable(tires, deleteAll);
        }
        public Task SavePerformanceTrackingInspections(IEnumerable<PerformanceTrackingInspection> inspections, bool deleteAll)
        {
            return SaveGenericTable(inspections, deleteAll);
        }

        public async Task SavePerformanceTrackingHistory(IEnumerable<TirePerformanceHistory> historyItems)
        {
            // All local history rows are loaded, and those sharing a PerformanceTrackingTireId
            // with any incoming item are kept for deletion. For example, incoming items for tires
            // 7 and 9 mark every local row for tire 7 or 9.
            var localItemsToDelete = (await (await VerifyTableAndGetConnection<TirePerformanceHistory>())
                                                .Table<TirePerformanceHistory>().ToListAsync())
                                                .Where(localItems => historyItems.Any(syncedItems => localItems.PerformanceTrackingTireId == syncedItems.PerformanceTrackingTireId)).ToList();

            if (localItemsToDelete.Any())
            {
                // Deletes go through SqlConnection and are awaited before the save below.
                foreach (var x in localItemsToDelete)
                {
                    await SqlConnection.DeleteAsync(x);
                }
            }

            // After the stale rows for those tires are gone, the incoming items are saved with
            // deleteAll false, so history for other tires stays.
            await SaveGenericTable(historyItems, false);
        }

        public async Task SaveUntrackedVehicleInspectionsDetailsForPerformanceTrackedInspections(IEnumerable<UntrackedInspectionDetail> details)
        {
            var con = await VerifyTableAndGetConnection<UntrackedInspectionDetail>();
            foreach (var detail in details)
            {
                // A detail is inserted only when no row with its Id exists. Existing rows are left
                // as they are, not updated.
                if (await con.Table<UntrackedInspectionDetail>().FirstOrDefaultAsync(x => x.Id == detail.Id) == null)
                {
                    await con.InsertAsync(detail);
                }
            }
        }

        public async Task SaveFleetPermissionSettingsAsync(List<FleetPermissionSetting> permissionSettings)
        {
            var dbConection = await VerifyTableAndGetConnection<FleetPermissionSetting>();

            // Settings are upserted as one batch, and rows not in the list stay as they are.
            await dbConection.InsertOrReplaceAllAsync(permissionSettings);
        }

        public async Task<FleetPermissionSetting> GetFleetPermissionSettingAsync(int fleetId, string featureKey)
        {
            var dbConection = await VerifyTableAndGetConnection<FleetPermissionSetting>();

            // This returns the first non-deleted setting that matches both the fleet and the
            // feature key, or null when none matches.
            return await dbConection.Table<FleetPermissionSetting>().FirstOrDefaultAsync(fp => fp.FleetId == fleetId && fp.FeatureKey.Equals(featureKey) && !fp.IsDeleted);
        }
    }
}
