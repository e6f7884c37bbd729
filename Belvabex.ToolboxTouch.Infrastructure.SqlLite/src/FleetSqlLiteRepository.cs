/*
 * Reads and writes fleet, depot, fleet vehicle type and new-tire rows in the local SQLite store
 * through sqlite-net async connections. Nearly every method first gets a connection from the base
 * class with its tables checked. Lookups return the first match, null or an empty list. Saves
 * either wipe and reload a table or update-or-insert row by row. The fleet vehicle type and
 * new-tire saves also handle rows with negative Ids, moving references that point at them onto
 * another Id before the negative row is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.QueryModels;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class FleetSqlLiteRepository :BaseSqlLiteRepository, IFleetSqlLiteRepository
    {
        private readonly IAnalyticsService analyticsService;
        private readonly IAccountService accountService;

        public FleetSqlLiteRepository(IAnalyticsService analyticsService, IAccountService accountService)
        {
            this.analyticsService = analyticsService;
            this.accountService = accountService;
        }

        /// <summary>
        /// Finds another live row (IsDeleted false) with the same fleet, layout and vehicle type,
        /// or returns null. The Id inequality keeps a row that is being edited from matching
        /// itself, so a non-null result means a second entry with the same combination already
        /// exists.
        /// </summary>
        public async Task<FleetVehicleType> CheckDuplicateFleetVehicle(FleetVehicleType fleetVehicle)
        {
            var _db = await VerifyTableAndGetConnection<FleetVehicleType>();

            return await _db.Table<FleetVehicleType>()
                .FirstOrDefaultAsync(x => x.FleetId == fleetVehicle.FleetId
                                       && x.VehicleLayoutId == fleetVehicle.VehicleLayoutId
                                       && x.VehicleTypeNewId == fleetVehicle.VehicleTypeNewId
                                       && x.Id != fleetVehicle.Id
                                       && x.IsDeleted == false);
        }

        public async Task<Depot> GetDepotAsync(int? depotId)
        {
            var _db = await VerifyTableAndGetConnection<Depot>();

            return await _db.Table<Depot>().FirstOrDefaultAsync(x => x.Id == depotId);
        }

        /// <summary>
        /// Uses one query instead of GetDepotAsync but gives the same match, reduced to its
        /// FleetId.
        /// </summary>
        public async Task<int> GetFleetIdByDepotIdAsync(int? depotId)
        {
            var _db = await VerifyTableAndGetConnection<Depot>();

            var depot = await _db.Table<Depot>().FirstOrDefaultAsync(x => x.Id == depotId);

            // Returns 0 when no depot has that Id, so callers must treat 0 as "not found".
            return depot?.FleetId ?? 0;
        }

        public async Task<List<FleetTargetRevenue>> GetFleetTargetRevenuesAsync(int fleetId)
        {
            var _db = await VerifyTableAndGetConnection<FleetTargetRevenue>();

            return await _db.Table<FleetTargetRevenue>()
                .Where(x => x.FleetId == fleetId)
                .ToListAsync();
        }

        /// <summary>
        /// Follows the chain fleet, company, country, currency with one query per step. Null comes
        /// back as soon as any link is missing, and also when the country's currency row is absent.
        /// </summary>
        public async Task<Currency> GetCurrencyByFleetIdAsync(int fleetId)
        {

            var _db = await VerifyTablesAndGetConnection<Fleet, Company, Country, Currency>();

            var fleet = await _db.Table<Fleet>().FirstOrDefaultAsync(x => x.Id == fleetId);
            if (fleet != null)
            {
                var company = await _db.Table<Company>().FirstOrDefaultAsync(x => x.Id == fleet.CompanyId);
                if (company != null)
                {
                    var country = await _db.Table<Country>().FirstOrDefaultAsync(x => x.Id == company.CountryId);
                    if (country != null)
                    {
                        var currency = await _db.Table<Currency>().FirstOrDefaultAsync(x => x.Id == country.CurrencyId);
                        return currency;
                    }
                }
            }
            return null;
        }

        public async Task<List<FleetVehicleTypeAxleView>> GetFleetVehicleTypeAxlesAsync(int? fleetVehicleTypeId)
        {
            var _db = await VerifyTablesAndGetConnection<FleetVehicleType, VehicleLayoutAxle>();

            // DISTINCT lists each axle number once even if the layout repeats it. The ?
            // placeholder is bound to fleetVehicleTypeId. A null id binds as NULL, and since "=
            // NULL" is never true in SQL the list is then empty.
            var query = @"SELECT DISTINCT FV.Id as FleetVehicleTypeId, VLA.AxleNumber AS AxleCode 
                                        FROM FleetVehicleType FV
                                        INNER JOIN VehicleLayoutAxle VLA on FV.VehicleLayoutId = VLA.VehicleLayoutId
                                        WHERE FV.Id = ?";
            return await _db.QueryAsync<FleetVehicleTypeAxleView>(query, new object[] { fleetVehicleTypeId });
        }

        public async Task<List<FleetVehicleDefaultStandard>> GetFleetVehicleDefaultStandardsAsync(int fleetVehicleDefaultId)
        {
            var _db = await VerifyTableAndGetConnection<FleetVehicleDefaultStandard>();

            return await _db.Table<FleetVehicleDefaultStandard>()
                .Where(f => f.FleetVehicleDefaultId == fleetVehicleDefaultId)
                .ToListAsync();
        }

        public async Task<FleetVehicleDefault> GetFleetVehicleDefaultAsync(int fleetVehicleDefaultId)
        {
            var _db = await VerifyTableAndGetConnection<FleetVehicleDefault>();

            return await _db.Table<FleetVehicleDefault>()
                .FirstOrDefaultAsync(f => f.Id == fleetVehicleDefaultId);
        }

        public async Task<IReadOnlyCollection<Depot>> GetDepotsAsync(int? fleetId)
        {
            var _db = await VerifyTablesAndGetConnection<Depot, Fleet, Country>();

            // The LEFT JOINs keep depots whose fleet or country row is missing, and CountryName is
            // then null. Only active, non-deleted depots of the given fleet come back, sorted by
            // name. A null fleetId matches nothing.
            string query = @"SELECT D.*, C.Name as CountryName
                FROM Depot D
                LEFT JOIN Fleet F ON D.FleetId = F.Id
                LEFT JOIN Country C ON F.CountryId = C.Id
                WHERE D.IsDeleted = 0 AND D.FleetId = ? AND D.IsActive = 1
                ORDER BY D.Name ASC";

            var result = await _db.QueryAsync<DepotQueryModel>(query, new object[] { fleetId });

            return result.Select(depot => depot.ToDepot())
                        .ToList();
        }

        public async Task<Fleet> GetFleetByIdAsync(int fleetId)
        {
            var _db = await VerifyTableAndGetConnection<Fleet>();

            var fleet = await _db.Table<Fleet>()
                .FirstOrDefaultAsync(f => f.Id == fleetId);

            // Account managers are attached only to a fleet that was found; a missing fleet is
            // returned as null without further queries.
            if (fleet != null)
            {
                fleet.FleetAccountManagers = await GetFleetAccountManagers(fleetId);
            }

            return fleet;
        }

        public async Task<int> SaveAllFleetsAsync(List<Fleet> fleets, string lastDate)
        {
            var _db = await VerifyTableAndGetConnection<Fleet>();

            // A null or empty lastDate means a full load: the table is dropped and recreated so
            // fleets absent from the new list disappear. Otherwise rows are written with INSERT OR
            // REPLACE on the primary key and older rows stay.
            if (string.IsNullOrEmpty(lastDate))
            {
                await _db.DropTableAsync<Fleet>();
                await _db.CreateTableAsync<Fleet>();
            }

            await _db.InsertOrReplaceAllAsync(fleets);

            // This is the size of the list passed in, not a count reported by the database.
            return fleets.Count;
        }

        public async Task SaveDepotsAsync(List<Depot> depots)
        {
            // Saves depots one at a time through SaveDepotsLocallyAsync; an empty list does
            // nothing, and a null list throws from Any.
            if (depots.Any())
            {
                foreach (var _depot in depots)
                {
                    await SaveDepotsLocallyAsync(_depot);
                }
            }
        }

        public async Task<bool> SaveDepotsLocallyAsync(Depot depot)
        {
            var _db = await VerifyTableAndGetConnection<Depot>();

            var existingDepot = await _db.Table<Depot>()
                .FirstOrDefaultAsync(x => x.Id == depot.Id);

            // Update or insert is chosen by looking the Id up first. The result is true when the
            // write changed at least one row.
            return existingDepot != null
                ? await _db.UpdateAsync(depot) > 0
                : await _db.InsertAsync(depot) > 0;
        }

        public async Task SaveAllDepotsAsync(List<Depot> depots)
        {
            var _db = await VerifyTableAndGetConnection<Depot>();
            // The table is dropped and recreated only when it already holds a row, so the new list
            // fully replaces earlier contents; an empty table is left as is and the rows are
            // simply inserted.
            if(await _db.Table<Depot>().FirstOrDefaultAsync() != null)
            {
                await _db.DropTableAsync<Depot>();
                await _db.CreateTableAsync<Depot>();
            }
            await _db.InsertAllAsync(depots);

        }

        public async Task SaveDepotPermissionsAsync(List<DepotPermissions> depotPermissions)
        {
            // InsertAllAsync drops and recreates the table, so these rows replace all earlier ones.
            await InsertAllAsync(depotPermissions);
        }

        public async Task SaveDepotPermissionsAsync(List<DepotPermissions> depotPermissions, int fleetId)
        {
            // Only this fleet's permission rows are removed, so other fleets' rows survive. The
            // delete and the insert are two separate calls on the shared SqlConnection.
            await this.SqlConnection.Table<DepotPermissions>().DeleteAsync(dp => dp.FleetId == fleetId);

            await this.SqlConnection.InsertAllAsync(depotPermissions);

        }

        public async Task SaveFleetVehicleTypesAsync(List<FleetVehicleType> fleetVehicleTypes, string lastDate)
        {
            var _db = await VerifyTableAndGetConnection<FleetVehicleType>();

            // Nothing is written for an empty list; lastDate takes no part in the work.
            if (fleetVehicleTypes.Any())
            {
                foreach (var _fleetVehicleType in fleetVehicleTypes)
                {
                    // This should fetch for All, should fetch data even those whose Status = 2
                    var existingFleetVehicleType = await _db.Table<FleetVehicleType>()
                        .FirstOrDefaultAsync(x => x.FleetId == _fleetVehicleType.FleetId && x.Id == _fleetVehicleType.Id);

                    if (existingFleetVehicleType != null)
                    {
                        // For a negative stored Id the row is deleted (with its negative-Id
                        // layout, see DeleteFleetVehicleAsync). Vehicles are then repointed from
                        // that Id to the incoming row's Id, and the incoming row is inserted
                        // rather than updated.
                        if (existingFleetVehicleType.Id < 0)
                        {
                            await this.DeleteFleetVehicleAsync(existingFleetVehicleType.Id);
                            await this.ReplaceNewWithActualFleetVehicleTypeIdAsync(existingFleetVehicleType.Id, _fleetVehicleType.Id);

                            await _db.InsertAsync(_fleetVehicleType);
                        }
                        else
                        {
                            // Rows with positive Ids are overwritten in place by primary key.
                            await _db.UpdateAsync(_fleetVehicleType);
                        }
                    }
                    else
                    {
                        await _db.InsertAsync(_fleetVehicleType);
                    }
                }
            }
        }

        public async Task ReplaceNewWithActualFleetVehicleTypeIdAsync(int newlyInsertedFleetVehicleTypeId, int actualFleetVehicleTypeId)
        {
            var _db = await VerifyTableAndGetConnection<Vehicle>();

            // Changes FleetVehicleTypeId on every vehicle that holds the old Id, with one
            // UpdateAsync per vehicle; when no vehicle matches, the loop does nothing.
            var relatedVehicles = await _db.Table<Vehicle>().Where(x => x.FleetVehicleTypeId == newlyInsertedFleetVehicleTypeId).ToListAsync();
            if (relatedVehicles != null)
            {
                foreach (var relatedVehicle in relatedVehicles)
                {
                    relatedVehicle.FleetVehicleTypeId = actualFleetVehicleTypeId;
                    await _db.UpdateAsync(relatedVehicle);
                }
            }
        }

        public async Task<int> DeleteFleetVehicleAsync(int fleetVehicleId)
        {
            var _db = await VerifyTablesAndGetConnection<FleetVehicleType, FleetVehicleLayout>();

            var existingFleetVehicle = await _db.Table<FleetVehicleType>()
                .Where(x => x.Id == fleetVehicleId)
                .FirstOrDefaultAsync();

            if (existingFleetVehicle != null)
            {
                // The linked FleetVehicleLayout is deleted only when its Id is negative; a layout
                // with a positive Id is kept.
                if (existingFleetVehicle.FleetVehicleLayoutId < 0)
                {
                    var fleetVehicleLayout = await _db.Table<FleetVehicleLayout>().FirstOrDefaultAsync(x => x.Id == existingFleetVehicle.FleetVehicleLayoutId);

                    if(fleetVehicleLayout != null)
                    {
                        await _db.DeleteAsync(fleetVehicleLayout);
                    }
                }

                // Returns the number of FleetVehicleType rows deleted, and 0 below when the Id is
                // not found.
                return await _db.DeleteAsync(existingFleetVehicle);
            }

            return 0;
        }

        public async Task SaveAllFleetVehicleTypesAsync(List<FleetVehicleType> fleetVehicleTypes)
        {
            var _db = await VerifyTableAndGetConnection<FleetVehicleType>();

            // Only rows with positive Ids are removed, so rows with negative Ids stay beside the
            // new list. Example: stored Ids 5, 7 and -1 with incoming 5 and 9 leave -1, 5 and 9.
            var OriginalDataRecords = await _db.Table<FleetVehicleType>().Where(x =>  x.Id > 0).ToListAsync();

            if (OriginalDataRecords.Any())
            {
                // do not use DropTable,TableMapping issue in SqlLite -Truncrate. Use Raw SQLRAW.
                await _db.ExecuteAsync("DELETE FROM FleetVehicleType WHERE Id > 0");
            }

            await _db.InsertAllAsync(fleetVehicleTypes);

        }

        public async Task SaveFleetNewTiresAsync(List<FleetNewTire> fleetNewTires, int fleetId)
        {
            var _db = await VerifyTableAndGetConnection<FleetNewTire>();

            // The whole method, including the negative-Id pass further down, runs only when the
            // incoming list is non-empty.
            if (fleetNewTires.Any())
            {
                #region Do not Truncate and Insert, since OriginId should retain for the TrackedTires used in Inspections. So here we now have TableMapping

                #region Note: Modified records from past and newly added records which will be send to API Sync, shouldnt be overwritten by master data until updated to API
                // Rows of this fleet flagged IsUpdated are removed from the incoming list, which
                // changes the caller's list, so the local edits are not overwritten. Example:
                // stored 3 (IsUpdated) and 4, incoming 3, 4 and 8: only 4 and 8 are saved. If the
                // list lacks that Id, FirstOrDefault gives null and Remove(null) just returns
                // false.
                var modifiedLocalData = await _db.Table<FleetNewTire>().Where(x => x.FleetId == fleetId && x.IsUpdated == true).ToListAsync();

                if (modifiedLocalData != null && modifiedLocalData.Any())
                {
                    foreach (var _locallyModifiedRecord in modifiedLocalData)
                    {
                        var originalNewlyModified = fleetNewTires.Where(x => x.Id == _locallyModifiedRecord.Id).FirstOrDefault();
                        fleetNewTires.Remove(originalNewlyModified);
                    }
                }

                foreach (var _fleetNewTire in fleetNewTires)
                {
                    await SaveFleetNewTireLocallyAsync(_fleetNewTire);
                }
                #endregion

                // Each negative-Id row of this fleet is paired with the first positive-Id row of
                // the same fleet that has the same NewTireProductId. Example: -2 and 12 both with
                // product 50: references to -2 move to 12 and -2 is deleted. A negative row with
                // no such partner stays.
                var recordsToReplaced = await _db.Table<FleetNewTire>().Where(x => x.FleetId == fleetId && x.Id < 0).ToListAsync();

                if (recordsToReplaced != null && recordsToReplaced.Any())
                {
                    foreach (var _newlyInsertedFleetNewTire in recordsToReplaced)
                    {
                        // we need to validation product id because different product with same _hourss can appear to be duplicated since In-LE171
                        var actualFleetNewTire = await _db.Table<FleetNewTire>().FirstOrDefaultAsync(x => x.FleetId == fleetId && x.Id > 0
                                                                                                    && x.NewTireProductId == _newlyInsertedFleetNewTire.NewTireProductId);
                        if (actualFleetNewTire != null)
                        {
                            await ReplaceNewWithActualFleetNewTireAsync(_newlyInsertedFleetNewTire.Id, actualFleetNewTire.Id);

                            // delete the one with _hours (newly inserted), since we now have Origintire Id + other values from UntrackedInspectionDetail and ScrappedInspection
                            await _db.DeleteAsync(_newlyInsertedFleetNewTire);
                        }
                    }
                }
                #endregion
            }
        }


        public async Task ReplaceNewWithActualFleetNewTireAsync(int newlyInsertedFleetNewTireId, int actualFleetNewTireId)
        {
            // Repoints FleetNewTireId from the old Id to the new one in untracked inspection
            // details, scrapped inspections and tracked tires, updating each row separately. The
            // caller deletes the old FleetNewTire row only after this returns.
            var _db = await VerifyTablesAndGetConnection<UntrackedInspectionDetail, ScrappedInspection, TrackedTire>();

            var untrackedRelated = await _db.Table<UntrackedInspectionDetail>().Where(x => x.FleetNewTireId == newlyInsertedFleetNewTireId).ToListAsync();
            if (untrackedRelated != null)
            {
                foreach (var tmpTable in untrackedRelated)
                {
                    tmpTable.FleetNewTireId = actualFleetNewTireId;
                    await _db.UpdateAsync(tmpTable);
                }
            }

            var scrappedRelated = await _db.Table<ScrappedInspection>().Where(x => x.FleetNewTireId == newlyInsertedFleetNewTireId).ToListAsync();
            if (scrappedRelated != null)
            {
                foreach (var tmpTable in scrappedRelated)
                {
                    tmpTable.FleetNewTireId = actualFleetNewTireId;
                    await _db.UpdateAsync(tmpTable);
                }
            }

            var trackedTireRelated = await _db.Table<TrackedTire>().Where(x => x.FleetNewTireId == newlyInsertedFleetNewTireId).ToListAsync();
            if (trackedTireRelated != null)
            {
                foreach (var tmpTable in trackedTireRelated)
                {
                    tmpTable.FleetNewTireId = actualFleetNewTireId;
                    await _db.UpdateAsync(tmpTable);
                }
            }
        }

        public async Task<bool> SaveFleetNewTireLocallyAsync(FleetNewTire fleetNewTire)
        {
            var _db = await VerifyTableAndGetConnection<FleetNewTire>();

            var existingFleetNewTire = await _db.Table<FleetNewTire>()
                .FirstOrDefaultAsync(x => x.Id == fleetNewTire.Id);

            // Same update-or-insert choice as SaveDepotsLocallyAsync: true when at least one row
            // was written.
            return existingFleetNewTire != null
                ? await _db.UpdateAsync(fleetNewTire) > 0
                : await _db.InsertAsync(fleetNewTire) > 0;
        }

    }
}
