/*
 * Provides the local SQLite reads and writes behind fleet data: vehicle types, photos, saving
 * projectors, visits, refresh logs, vehicle layouts, currency lookup and the record sets gathered
 * for upload. Each method first obtains a connection through VerifyTableAndGetConnection or
 * VerifyTablesAndGetConnection, which receive the entity types that method touches, and then
 * queries or writes through that connection. Negative Ids mark rows created on the device: the
 * GetNextNew methods hand out ever lower negative numbers, and the GetUpdated methods pick up rows
 * with negative Ids or the IsUpdated flag. Layout saves keep or replace those negative-Id rows
 * when data from the server arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetRepository;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite {
    public partial class FleetSqlLiteRepository : BaseSqlLiteRepository, IFleetSqlLiteRepository {

        /// <summary>
        /// Finds the vehicle type linked to one vehicle by joining on Vehicle.FleetVehicleTypeId,
        /// and returns the first match or null when the vehicle has no linked type.
        /// </summary>
        public async Task<FleetVehicleType> GetFleetVehicleTypeLocalAsync(int vehicleId) {
            var connection = await VerifyTablesAndGetConnection<FleetVehicleType, Vehicle>();//FLEETVEHICLE, VEHICLE 
            // The vehicle id is formatted straight into the SQL text, so this query binds no
            // parameters.
            var query = string.Format(
                @"select fv.Id,
                                  fv.FleetId,
                                  fv.VehicleTypeId,
                                  fv.VehicleLayoutId,
                                  fv.NoOfUnit,
                                  fv.CreatedBy,
                                  fv.CreatedDateTime,
                                  fv.LastUpdateBy,
                                  fv.LastUpdateDateTime from fleetvehicletype fv
                            join Vehicle IV on fv.Id =IV.FleetVehicleTypeId
                            where IV.Id={0}", vehicleId);
            var getRes = await connection.QueryAsync<FleetVehicleType>(query);
            if (getRes != null && getRes.Any())
                return getRes.FirstOrDefault();
            return null;
        }

        public async Task<List<LocalPhoto>> GetPhotos(string tableName, int rowId) {
            var connection = await VerifyTableAndGetConnection<LocalPhoto>();
            // The caller's table name is upper-cased before the comparison, so a match depends on
            // the stored TableName values also being upper case.
            tableName = tableName.ToUpper();
            // Sorting descending on the boolean puts profile photos (true) ahead of the others.
            var record = await connection.Table<LocalPhoto>().Where(x => x.TableName == tableName && x.RowId == rowId).OrderByDescending(x=>x.IsProfilePhoto).ToListAsync();
            return record;
        }

        /// <summary>
        /// Saving projectors are looked up by FleetId, so the first row found for a fleet is
        /// treated as that fleet's projector.
        /// </summary>
        public async Task<FleetSavingProjector> GetFleetSavingProjectorByFleetIdAsync(int fleetId) {
            var connection = await VerifyTableAndGetConnection<FleetSavingProjector>();
            return await connection.Table<FleetSavingProjector>().FirstOrDefaultAsync(x => x.FleetId == fleetId);
        }

        public async Task<int> DeleteFleetSavingProjectorAsync(int fleetId) {
            var connection = await VerifyTableAndGetConnection<FleetSavingProjector>();
            var record = await connection.Table<FleetSavingProjector>().FirstOrDefaultAsync(x => x.FleetId == fleetId);
            // Returns the number of rows deleted, or 0 when the fleet has no projector.
            if (record != null) return await connection.DeleteAsync(record);
            return 0;
        }

        /// <summary>
        /// Acts as an upsert keyed on FleetId. It copies the fleet's Name onto the projector before
        /// writing, so the Fleet row must already exist locally.
        /// </summary>
        public async Task<bool> SaveFleetSavingProjectorLocallyAsync(FleetSavingProjector fleetSavingProjector) {
            var connection = await VerifyTablesAndGetConnection<FleetSavingProjector, Fleet>();
            var existingRecord = await connection.Table<FleetSavingProjector>().FirstOrDefaultAsync(x => x.FleetId == fleetSavingProjector.FleetId);
            var fleet = await connection.Table<Fleet>().FirstOrDefaultAsync(x => x.Id == fleetSavingProjector.FleetId);
            if (existingRecord != null) {
                fleetSavingProjector.Name = fleet.Name;
                // UpdateAsync matches on the incoming object's primary key, not on existingRecord,
                // so the caller's object must carry the key of the stored row.
                return (await connection.UpdateAsync(fleetSavingProjector)) > 0;
            }
            else {
                fleetSavingProjector.Name = fleet.Name;
                return (await connection.InsertAsync(fleetSavingProjector)) > 0;
            }
        }
        public async Task DeleteFleetPhotoAsync(string tableName, int rowId, string imagePath) {
            var connection = await VerifyTableAndGetConnection<LocalPhoto>();
            tableName = tableName.ToUpper();
            // A null or empty path deletes nothing, and so does a path with no matching row.
            if (!string.IsNullOrEmpty(imagePath)) {
                // Keeps only the part after the last '/': "photos/a/b.jpg" gives "b.jpg". A path
                // with no '/' gives LastIndexOf -1, so the whole string is used.
                var fileName = imagePath.Substring(imagePath.LastIndexOf("/") + 1);
                var record = await connection.Table<LocalPhoto>().FirstOrDefaultAsync(x => x.TableName == tableName && x.RowId == rowId && x.FileName == fileName);
                if (record != null)
                    await connection.DeleteAsync(record);
            }
        }

        public async Task<string> GetLatestPhotos(string tableName, int rowId) {
            var connection = await VerifyTableAndGetConnection<LocalPhoto>();
            tableName = tableName.ToUpper();
            // Returns the ImagePath of the newest profile photo for the row, or an empty string
            // when there is none.
            var record = await connection.Table<LocalPhoto>().Where(x => x.TableName == tableName && x.RowId == rowId && x.IsProfilePhoto).OrderByDescending(x=>x.CreateDateTime).FirstOrDefaultAsync();
            if (record != null)
                return record.ImagePath;
            return string.Empty;
        }

        public async Task SaveLocalPhotoAsync(LocalPhoto localPhoto) {
            var connection = await VerifyTableAndGetConnection<LocalPhoto>();
            // Plain insert with no check for an existing photo, so saving the same photo twice
            // stores two rows.
            await connection.InsertAsync(localPhoto);
        }

        /// <summary>
        /// Returns one less than the lowest negative Id in use. With Ids 5, -1 and -3 the lowest is
        /// -3, so the result is -4. An empty table, or one with no negative Ids, gives -1.
        /// </summary>
        public async Task<int> GetNextNewFleetVehicleTypeIdAsync() {
            var connection = await VerifyTableAndGetConnection<FleetVehicleType>();
            if (await connection.Table<FleetVehicleType>().CountAsync() > 0) {
                FleetVehicleType fleetVehicleType =
                    await connection.Table<FleetVehicleType>().Where(x => x.Id < 0).OrderBy(x => x.Id)
                        .FirstOrDefaultAsync();
                if (fleetVehicleType != null)
                    return fleetVehicleType.Id - 1;
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Uses the same negative-Id scheme as GetNextNewFleetVehicleTypeIdAsync, applied to
        /// FleetVisit rows.
        /// </summary>
        public async Task<int> GetNextNewFleetVisitIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<FleetVisit>();
            if (await connection.Table<FleetVisit>().CountAsync() > 0)
            {
                FleetVisit fleetVisitType =
                    await connection.Table<FleetVisit>().Where(x => x.Id < 0).OrderBy(x => x.Id)
                        .FirstOrDefaultAsync();
                if (fleetVisitType != null)
                    return fleetVisitType.Id - 1;
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Returns null when the Fleet table is empty, but returns a collection (possibly empty)
        /// otherwise, so callers must handle both. currUsername must not be null because ToLower is
        /// called on it.
        /// </summary>
        public async Task<IReadOnlyCollection<Fleet>> GetMyFleetsAsync(string currUsername) {
            var connection = await VerifyTableAndGetConnection<Fleet>();
            if (await connection.Table<Fleet>().CountAsync() > 0) {
                // Lower-casing both sides makes the account manager match case-insensitive, and
                // the username is passed as the bound '?' parameter.
                return await connection.QueryAsync<Fleet>(@"SELECT * FROM Fleet WHERE ISACTIVE=1 AND ISDELETED=0 
                                                       and lower(AccountManager) = ? ORDER BY Name COLLATE NOCASE", currUsername.ToLower());
            }
            return null;
        }

        public async Task<List<FleetVisit>> GetMyFleetVisitsAsync(string currUsername)
        {
            var connection = await VerifyTableAndGetConnection<FleetVisit>();
            // Skips visits whose status equals the Completed enum value cast to byte and
            // interpolated into the SQL. It keeps only visits assigned to the given user,
            // case-insensitively, with the earliest Deadline first.
            return await connection.QueryAsync<FleetVisit>(
                $@"SELECT * FROM FleetVisit WHERE ISDELETED=0 
                                                                    and FleetVisitStatus <> {(byte)FleetVisitStatus.Completed} and lower(AssignedTo) = ? and AssignedTo is not null
                                                                    ORDER BY Deadline", currUsername.ToLower());

        }

        /// <summary>
        /// Upserts a refresh log by Id. An existing row gets a fresh LastDownload and the new
        /// description, and its other columns are left unchanged. A new row is inserted exactly as
        /// passed in.
        /// </summary>
        public async Task<bool> UpdateRefreshData(DataRefreshLog refresh) {
            var connection = await VerifyTableAndGetConnection<DataRefreshLog>();
            var notification = await connection.Table<DataRefreshLog>().FirstOrDefaultAsync(e => e.Id == refresh.Id);
            if (!notification.IsNull()) {
                // Utility.GetUpdatedDateTime's value goes through Convert.ToDateTime, so it must
                // be text that parses as a date.
                notification.LastDownload = Convert.ToDateTime(Utility.GetUpdatedDateTime());
                notification.ModuleDescription = refresh.ModuleDescription;
                return (await connection.UpdateAsync(notification)) > 0;
            }
            else {
                return (await connection.InsertAsync(refresh)) > 0;
            }
        }

        public async Task<bool> UpdateRefreshDataAll() {
            var connection = await VerifyTablesAndGetConnection<Fleet, DataRefreshLog>();
            // Builds one DataRefreshLog per Fleet row: its Id is the fleet's Id, ModuleName is
            // 'FLEET', and the same timestamp is embedded as a string literal in every row.
            var insertQuery = $"select Id,'FLEET' as ModuleName,'Based Fleet Id' as ModuleDescription, '{Utility.GetUpdatedDateTime()}' as LastDownload from fleet";
            var notifications = await connection.QueryAsync<DataRefreshLog>(insertQuery);
            if (notifications.Any())
                await InsertAllAsync(notifications);
            // Returns true whether or not any fleets existed to log.
            return true;
        }

        /// <summary>
        /// Follows fleet to company, country and currency. Because every join is an inner join, a
        /// missing link at any step yields null.
        /// </summary>
        public async Task<Currency> GetCurrencyByFleet(int fleetId) {
            var connection = await VerifyTablesAndGetConnection<Fleet, Company, Country, Currency>();
            var query = $@"	SELECT cur.* FROM fleet f
	                                                INNER JOIN Company com ON f.CompanyId=com.Id
	                                                INNER JOIN Country cou ON com.CountryId=cou.Id
	                                                INNER JOIN Currency cur ON cou.CurrencyId=cur.Id
	                                             WHERE f.Id={fleetId}";
            var dataRes = await connection.QueryAsync<Currency>(query);
            if (dataRes.Any())
                return dataRes.FirstOrDefault();
            return null;
        }

        public async Task<bool> IsSyncUpRequiredAsync() {
            // This first call only ensures these five tables exist, and its connection is
            // discarded.
            await VerifyTablesAndGetConnection<Fleet, FleetNewTire, FleetVisit, FleetSavingProjector, NewTireProductpending>();
            var fleetSqliteRepositorySyncRequiredEvaluator =
                new FleetSqliteRepositorySyncRequiredEvaluator(await VerifyTablesAndGetConnection<FleetRetread, RetreadProductPending, FleetVehicleType>());
            return await fleetSqliteRepositorySyncRequiredEvaluator.RequiresSync();
        }

        public async Task<List<Fleet>> GetUpdatedFleetRecords() {
            var connection = await VerifyTableAndGetConnection<Fleet>();
            // Fleets count as changed only through the IsUpdated flag; negative Ids are not
            // checked here.
            return await connection.Table<Fleet>().Where(x => x.IsUpdated).ToListAsync();
        }

        public async Task<List<FleetNewTire>> GetUpdatedFleetNewTireRecords() {
            var connection = await VerifyTableAndGetConnection<FleetNewTire>();
            // Includes rows edited locally (IsUpdated) and rows created locally (negative Id).
            return await connection.Table<FleetNewTire>().Where(x => x.IsUpdated || x.Id < 0).ToListAsync();
        }

        public async Task<List<FleetRetread>> GetUpdatedFleetRetreadRecords() {
            var connection = await VerifyTableAndGetConnection<FleetRetread>();
            return await connection.Table<FleetRetread>().Where(x => x.IsUpdated||x.Id<0).ToListAsync();
        }

        public async Task<List<FleetVisit>> GetUpdatedFleetVisitRecords() {
            var connection = await VerifyTableAndGetConnection<FleetVisit>();
            return await connection.Table<FleetVisit>().Where(x => x.IsUpdated || x.Id < 0).ToListAsync();
        }

        public async Task<List<Depot>> GetUpdatedDepotRecords() {
            var connection = await VerifyTableAndGetConnection<Depot>();
            // Only locally created depots (negative Id) are collected; Depot has no IsUpdated test
            // here.
            return await connection.Table<Depot>().Where(x => x.Id < 0).ToListAsync();
        }

        public async Task<List<NewTireProductpending>> GetUpdatedNewTireProductpendingRecords() {
            var connection = await VerifyTableAndGetConnection<NewTireProductpending>();
            // As with depots, only negative-Id pending products are collected.
            return await connection.Table<NewTireProductpending>().Where(x => x.Id < 0).ToListAsync();
        }

        public async Task<IReadOnlyCollection<Fleet>> GetFleetsAsync() {
            var connection = await VerifyTableAndGetConnection<Fleet>();
            // Lists active, non-deleted fleets ordered by name without regard to case, whatever
            // the Fleet table's row count.
            return await connection.QueryAsync<Fleet>("SELECT * FROM Fleet WHERE ISACTIVE=1 AND ISDELETED=0 ORDER BY Name COLLATE NOCASE");
        }

        /// <summary>
        /// Both overloads hand the whole list to the shared InsertAllAsync helper without opening a
        /// connection here.
        /// </summary>
        public async Task SaveVehicleTypeNewVehicleLayoutMapping(List<ViewVehicleTypeNewVehicleLayoutMapping> ViewVehicleTypeNewVehicleLayoutMapping) {
            await InsertAllAsync(ViewVehicleTypeNewVehicleLayoutMapping);
        }

        public async Task SaveVehicleTypeNewVehicleLayoutMapping(List<ViewVehicleTypeNewVehicleLayoutMappingWithGroup> ViewVehicleTypeNewVehicleLayoutMappingWithGroup) {
            await InsertAllAsync(ViewVehicleTypeNewVehicleLayoutMappingWithGroup);
        }

        public async Task<List<ViewVehicleTypeNewVehicleLayoutMapping>> GetVehicleTypeNewVehicleLayoutMapping(string languageCode) {
            var connection = await VerifyTableAndGetConnection<ViewVehicleTypeNewVehicleLayoutMapping>();
            // A mapping row is returned only when all three of its language code columns equal
            // languageCode.
            return await connection.Table<ViewVehicleTypeNewVehicleLayoutMapping>().Where(x => x.ChassisTypeLanguageCode == languageCode && x.VehicleTypeNewLanguageCode == languageCode && x.WheelCountLanguageCode == languageCode).ToListAsync();
        }

        /// <summary>
        /// Replaces every row with a positive Id and keeps negative-Id rows, then inserts the whole
        /// incoming list.
        /// </summary>
        public async Task SaveAllFleetVehicleLayoutsAsync(List<FleetVehicleLayout> fleetVehicleLayouts) {
            var connection = await VerifyTableAndGetConnection<FleetVehicleLayout>();
            // The count check only avoids running the DELETE when no positive-Id rows exist.
            if ((await connection.Table<FleetVehicleLayout>().Where(x => x.Id > 0).ToListAsync()).Any()) {
                await connection.ExecuteAsync("DELETE FROM FleetVehicleLayout WHERE Id > 0");
            }
            await connection.InsertAllAsync(fleetVehicleLayouts);
        }

        public async Task SaveFleetVehicleLayoutsAsync(List<FleetVehicleLayout> fleetVehicleLayouts, string lastDate) {
            var connection = await VerifyTableAndGetConnection<FleetVehicleLayout>();
            // A null or empty list leaves the table untouched.
            if (fleetVehicleLayouts?.Any() == true) {
                foreach (var fleetVehicleLayout in fleetVehicleLayouts) {
                    // Rows are matched on the pair FleetId and VehicleLayoutId, not on Id.
                    var recordExisting = await connection.Table<FleetVehicleLayout>().FirstOrDefaultAsync(fvl => fvl.FleetId == fleetVehicleLayout.FleetId && fvl.VehicleLayoutId == fleetVehicleLayout.VehicleLayoutId);
                    if (recordExisting == null) await connection.InsertAsync(fleetVehicleLayout);
                    else if (recordExisting != null && recordExisting.Id < 0) {
                        await connection.DeleteAsync(recordExisting);
                        await connection.InsertAsync(fleetVehicleLayout);
                    }
                    else await connection.UpdateAsync(fleetVehicleLayout);
                }
            }
        }

        public async Task<FleetVehicleLayout> GetFleetVehicleLayoutByVehicleLayout(int fleetId, int vehicleLayoutId) {
            var connection = await VerifyTableAndGetConnection<FleetVehicleLayout>();
            // Rows flagged IsDeleted are ignored, so a deleted mapping returns null.
            var query = await connection.Table<FleetVehicleLayout>().FirstOrDefaultAsync(x => x.FleetId == fleetId && x.VehicleLayoutId == vehicleLayoutId && x.IsDeleted == false);
            return query;
        }

        public async Task<FleetNewTire> GetUnknownFleetNewTireId(int fleetId) {
            var connection = await VerifyTablesAndGetConnection<FleetNewTire, NewTireProduct, NewTireBrand, NewTirePattern, Size>();
            // The quoted '?' values are string literals in the SQL, not bound parameters, because
            // no arguments are passed to QueryAsync. The subquery finds the product whose size
            // name, pattern name and brand code equal that literal.
            var queryUnknownCasing =
                $@"
                select * from FleetNewTire fnt
                where NewTireProductId = 
	                (select ntproduct.Id from NewTireProduct ntproduct
		                inner join Size s on s.Id = ntproduct.SizeId and s.Name = '?'
		                inner join NewTirePattern ntpattern on ntpattern.Id = ntproduct.PatternId and ntpattern.Name = '?'
		                inner join NewTireBrand ntbrand on ntbrand.Id = ntproduct.BrandId and ntbrand.Code = '?')
                and fnt.IsDeleted = 0
                and fnt.FleetId = {fleetId}";
            try {
                var queryResult = await connection.QueryAsync<FleetNewTire>(queryUnknownCasing);
                // When no row matches, the query text is sent to analytics before null is
                // returned.
                if (!queryResult.Any()) {
                    analyticsService.TrackUnknownTireEvent(queryUnknownCasing);
                    return null;
                }
                return queryResult.First();
            }
            catch (Exception e) {
                analyticsService.TrackError(e, null);
                return null;
            }
        }

        /// <summary>
        /// Passes true to the BuildItemList(bool) overload, while the parameterless BuildItemList
        /// below passes false.
        /// </summary>
        public async Task<List<CompositeModel>> BuildFavouriteItemList() {
            return await BuildItemList(true);
        }

        public async Task<List<CompositeModel>> BuildItemList() {
            return await BuildItemList(false);
        }
    }
}
