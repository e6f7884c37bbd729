/*
 * Reads and writes master reference data in the local SQLite store, such as vehicle types, axle
 * layouts, code namespaces, manufacturer and damage categories, TRA codes, scanner codes and app
 * version numbers. Each method first gets a connection from VerifyTableAndGetConnection or
 * VerifyTablesAndGetConnection for every entity type it touches, then queries or writes through
 * that connection. Bulk saves go through InsertAllAsync. Incremental saves take a flag or a
 * last-sync date: on an initial load they insert everything, and otherwise they remove flagged
 * rows before writing the rest. Several lookups build raw SQL joins across fleet vehicle types,
 * layouts, mounting positions and axles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Comparer;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class MasterSqlLiteRepository : BaseSqlLiteRepository, IMasterSqlLiteRepository
    {
        public async Task<List<VehicleTypeNew>> GetAllVehicleTypeNews(string currentUserLanguage)
        {
            var table = await VerifyTableAndGetConnection<VehicleTypeNew>();
            // Only rows in the given language that are not soft-deleted are returned; no match
            // gives an empty list.
            return await table.Table<VehicleTypeNew>().Where(x => x.LanguageCode == currentUserLanguage && !x.IsDeleted).ToListAsync();
        }

        public async Task DeleteNewTireProductCompanyItem()
        {
            var table = await VerifyTableAndGetConnection<NewTireProductCompanyItem>();
            // The statement has no WHERE clause, so it empties the whole table.
            string sql = "delete from NewTireProductCompanyItem";
            await table.ExecuteAsync(sql);
        }

        public async Task<List<NewTireProductCompanyItem>> GetAllNewTireProductCompanyItem()
        {
            var table = await VerifyTableAndGetConnection<NewTireProductCompanyItem>();
            return await table.Table<NewTireProductCompanyItem>().ToListAsync();
        }

        public async Task SaveNewTireProductCompanyItemsAsync(List<NewTireProductCompanyItem> newTireProductCompanyItems, string lastDate)
        {
            await InsertAllAsync(newTireProductCompanyItems);
        }

        public async Task SaveVehicleLayoutAxleAsync(List<VehicleLayoutAxle> vehicleLayoutAxles)
        {
            await InsertAllAsync(vehicleLayoutAxles);
        }

        public async Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesAsync(int vehicleLayoutId)
        {
            var table = await VerifyTableAndGetConnection<VehicleLayoutAxle>();
            // Soft-deleted axles are left out, so a layout with only deleted axles yields an empty
            // list.
            return await table.Table<VehicleLayoutAxle>().Where(x => x.VehicleLayoutId == vehicleLayoutId && !x.IsDeleted).ToListAsync();
        }

        public async Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesByDepotAsync(int depotId)
        {
            // All five joined tables are verified before the raw query runs against them.
            var table = await VerifyTablesAndGetConnection<Vehicle, FleetVehicleType, VehicleLayout, VehicleLayoutMountingPosition, VehicleLayoutAxle>();
            // Starts from the depot's active, non-deleted vehicles, follows each fleet vehicle
            // type to its layout, and keeps only layout axles that have a mounting position with
            // the same axle number. DISTINCT is needed because the joins repeat an axle once per
            // vehicle and per position: three vehicles sharing a layout whose axle 1 has two
            // positions give six joined rows but one result.
            var query = $@"SELECT DISTINCT VLA.*
                            FROM Vehicle V
                            INNER JOIN FleetVehicleType FVT ON V.FleetVehicleTypeId = FVT.Id
                            INNER JOIN VehicleLayout VL ON VL.Id = FVT.VehicleLayoutId
                            INNER JOIN VehicleLayoutMountingPosition MP ON MP.VehicleLayoutId = VL.Id
                            INNER JOIN VehicleLayoutAxle VLA ON VLA.VehicleLayoutId = VL.Id AND VLA.AxleNumber = MP.AxleNumber
                            WHERE DepotId = {depotId} AND V.IsActive = true AND V.IsDeleted = false AND FVT.IsDeleted = false AND VLA.IsDeleted = false";
            return await table.QueryAsync<VehicleLayoutAxle>(query);
        }

        public async Task SaveCodeNamespaces(List<CodeNamespace> codeNamespaces)
        {
            await InsertAllAsync(codeNamespaces);
        }

        public async Task SaveCodeNamespaceValues(List<CodeNamespaceValue> codeNamespaceValues)
        {
            await InsertAllAsync(codeNamespaceValues);
        }

        public async Task SaveVehicleManufacturerCategories(List<VehicleManufacturerCategory> manufactureCategories, string lastDate)
        {
            // Save all if it is a initial save
            if (string.IsNullOrEmpty(lastDate))
            {
                await InsertAllAsync(manufactureCategories);
                return;
            }

            // Otherwise, saving one by one
            var connection = await VerifyTableAndGetConnection<VehicleManufacturerCategory>();
            // Rows are matched on the PSRMakerId and Category pair, not on an Id.
            foreach (var category in manufactureCategories)
            {
                // A category flagged as deleted removes every stored row with the same PSRMakerId
                // and Category.
                if (category.IsDeleted)
                {
                    // If the data is deleted, delete from the table
                    await connection.Table<VehicleManufacturerCategory>().DeleteAsync(c => c.PSRMakerId == category.PSRMakerId && c.Category == category.Category);
                    continue;
                }
                // If no data exists, then insert the data
                var itemsExist = await connection.Table<VehicleManufacturerCategory>()
                                        .CountAsync(c => c.PSRMakerId == category.PSRMakerId
                                                    && c.Category == category.Category && !c.IsDeleted);
                // A non-deleted row that already holds the pair is left as it is, so changes to
                // other fields of an existing category are not written.
                if (itemsExist == 0)
                {
                    await connection.InsertAsync(category);
                }
            }
        }

        public async Task SaveDamageCategories(List<DamageCategory> damageCategories, bool isInitialSave)
        {
            // On an initial save every item is inserted in bulk, with no deletion pass.
            if (isInitialSave)
            {
                await InsertAllAsync(damageCategories);
            }
            else
            {
                var connection = await VerifyTableAndGetConnection<DamageCategory>();
                //Remove deleted items
                var deletedDamageCategories = damageCategories.Where(v => !v.IsActive).ToList();
                // Each delete is awaited, so all of them finish before the insert below starts.
                foreach (var d in deletedDamageCategories)
                    await connection.Table<DamageCategory>().DeleteAsync(m => m.Id == d.Id);

                //Insert or update
                var classifiedDamageCategories = damageCategories.Except<IHasId>(deletedDamageCategories, new IdEqualityComparer());
                await connection.InsertOrReplaceAllAsync(classifiedDamageCategories);
            }
        }

        /// <summary>
        /// Returns the user's non-deleted damages in the user's language that have a DamageCategory
        /// whose Category matches a stored UserProfileSizeCategoryModel size category. It then
        /// appends any extra damages whose ids the caller requests.
        /// </summary>
        public async Task<List<Damage>> GetDamageByUserPreferenceAsync(User currentUser, IEnumerable<int> includeGivenIds = null)
        {
            var connection = await VerifyTablesAndGetConnection<Damage, DamageCategory, UserProfileSizeCategoryModel>();
            var damages = new List<Damage>();
            var userLanguageCode = currentUser.LanguageCode;

            // When the user's damage category is OnThread, the query also keeps only damages whose
            // Category equals the OnRim location type value.
            bool applyDamageTypeCondition = currentUser.DamageCategory == UserProfileDamageCategoryModel.OnThread;
            byte damageTypeCondition = (byte)DamageCategory.DamageLocationType.OnRim;

            // The language is bound through the ? parameter. The location type is written into the
            // SQL text as its numeric byte value.
            var query = $@"SELECT DISTINCT Damage.* FROM Damage
                        INNER JOIN DamageCategory ON Damage.Id = DamageCategory.DamageId
                        INNER JOIN UserProfileSizeCategoryModel ON UserProfileSizeCategoryModel.SizeCategory = DamageCategory.Category
                        WHERE Damage.IsDeleted = 0 AND Damage.LanguageCode = ?
                        {(applyDamageTypeCondition ? $" AND Damage.Category = {damageTypeCondition}" : string.Empty)}";
            damages = await connection.QueryAsync<Damage>(query, userLanguageCode);

            // A null or empty includeGivenIds skips the extra lookup.
            if (includeGivenIds?.Any() ?? false)
            {
                // With requested ids {3, 5, 5} and a main result holding 3, this gives {5}.
                var idsNotInTheMainList = includeGivenIds.Except(damages.Select(d => d.Id)).Distinct();
                if (idsNotInTheMainList.Any())
                {
                    // The extra rows must still be non-deleted and in the user's language, but
                    // they skip the size-category and location-type filters. Requested ids with no
                    // such row are dropped silently.
                    var extraDamages = await connection.Table<Damage>().Where(d => !d.IsDeleted
                        && d.LanguageCode == userLanguageCode && idsNotInTheMainList.Contains(d.Id)).ToListAsync();
                    damages.AddRange(extraDamages);
                }
            }
            return damages;
        }

        public async Task UpdateVersionsAsync(string version, ApplicationHelper.ApplicationPlatform platform, ApplicationHelper.Applications application)
        {
            var connection = await VerifyTableAndGetConnection<Domain.Model.Version>();
            // Only the first Version row is read and updated; with no row, nothing is saved.
            var versionDetails = await connection.Table<Domain.Model.Version>().FirstOrDefaultAsync();
            if (versionDetails != null)
            {
                if (platform == ApplicationHelper.ApplicationPlatform.Android)
                {
                    // On Android only the Toolbox application updates a field. For other
                    // applications the row is saved back unchanged.
                    if (application == ApplicationHelper.Applications.Toolbox)
                        versionDetails.AndroidVersionNumber = version;

                }
                else if (platform == ApplicationHelper.ApplicationPlatform.iOS)
                {
                    // On iOS any application other than Toolbox writes to TTMSIOSVersionNumber.
                    if (application == ApplicationHelper.Applications.Toolbox)
                        versionDetails.IOSVersionNumber = version;
                    else
                        versionDetails.TTMSIOSVersionNumber = version;
                }
                // UpdateAsync still runs for any other platform, writing the row back unchanged.
                await connection.UpdateAsync(versionDetails);
            }
        }

        public async Task SaveTRACodeAsync(List<TRACode> traCodes, bool isInitialSave)
        {
            if (isInitialSave)
            {
                await InsertAllAsync(traCodes);
            }
            else
            {
                // Unlike damage categories, TRA codes are removed when IsDeleted is set.
                var connection = await VerifyTableAndGetConnection<TRACode>();
                //Remove deleted items
                var deletedTraCodes = traCodes.Where(s => s.IsDeleted).ToList();
                // Each delete is awaited, so all of them finish before the insert or replace below.
                foreach (var d in deletedTraCodes)
                    await connection.Table<TRACode>().DeleteAsync(s => s.Id == d.Id);

                //Insert or update
                var classifiedTraCodes = traCodes.Except<IHasId>(deletedTraCodes, new IdEqualityComparer());
                await connection.InsertOrReplaceAllAsync(classifiedTraCodes);
            }
        }

        public async Task<NewTireProduct> GetNewTireProductByConcatNameAsync(int sizeId,int brandId, string concatPatternName)
        {
            var table = await VerifyTableAndGetConnection<NewTireProduct>();
            // Both sides are upper-cased, so the pattern name matches regardless of case; the
            // first match or null is returned.
            return await table.Table<NewTireProduct>().Where(x => x.SizeId == sizeId && x.BrandId == brandId && x.ConcatenatedPatternName.ToUpper() == concatPatternName.ToUpper()).FirstOrDefaultAsync();
        }

        public async Task<IReadOnlyCollection<NewTireProduct>> GetNewTireProductsWithIds(IEnumerable<int> ids)
        {
            var table = await VerifyTableAndGetConnection<NewTireProduct>();
            // The result holds only ids that exist in the table, so the count can be lower than
            // the number of ids asked for.
            return await table.Table<NewTireProduct>().Where(x => ids.Contains(x.Id)).ToListAsync();
        }

        public async Task SaveAllScannerCodeAsync(List<ScannerCode> scannerCodes)
        {
            // The list is inserted as is, with no check for existing Ids.
            await InsertAllAsync(scannerCodes);
        }

        public async Task SaveScannerCodeAsync(List<ScannerCode> scannerCodes)
        {
            var connection = await VerifyTableAndGetConnection<ScannerCode>();
            // Each code costs one lookup by Id and then one update or insert, so n codes take 2n
            // round trips.
            foreach (var _scannerCode in scannerCodes)
            {
                var searchCode = await connection.Table<ScannerCode>().FirstOrDefaultAsync(x => x.Id == _scannerCode.Id);
                if (searchCode != null)
                {
                    await connection.UpdateAsync(_scannerCode);
                }
                else
                {
                    await connection.InsertAsync(_scannerCode);
                }
            }
        }

        public async Task SaveScannerCodeAsync(ScannerCode scannerCode)
        {
            var connection = await VerifyTableAndGetConnection<ScannerCode>();
            // The same Id-based insert-or-update as the list overload, for one code.
            var searchCode = await connection.Table<ScannerCode>().FirstOrDefaultAsync(x => x.Id == scannerCode.Id);
            if (searchCode != null)
            {
                await connection.UpdateAsync(scannerCode);
            }
            else
            {
                await connection.InsertAsync(scannerCode);
            }
        }

        public async Task<List<CodeNamespaceValue>> GetNewTireProductStarRatingWithResourceKeyAsync()
        {
            var connection = await VerifyTablesAndGetConnection<CodeNamespace, CodeNamespaceValue>();
            // The namespace code is compared in upper case, so a stored code that differs only in
            // case still matches. If none exists, codeNamespaceId is null instead of throwing.
            var codeSpaceNames = await connection.Table<CodeNamespace>().FirstOrDefaultAsync(x=> x.Code.ToUpper() == "NewTireProductStarRating".ToUpper());
            int? codeNamespaceId = codeSpaceNames?.Id;
            // Only active, non-deleted values of that namespace are returned.
            return await connection.Table<CodeNamespaceValue>().Where(x => x.CodeNamespaceId == codeNamespaceId && !x.IsDeleted && x.IsActive).ToListAsync();
        }

        public async Task<List<TRACode>> GetAllTraCodeAsync()
        {
            var table = await VerifyTableAndGetConnection<TRACode>();
            return await table.Table<TRACode>().Where(x => !x.IsDeleted && x.IsActive).ToListAsync();
        }

        public async Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsForVehicles(IEnumerable<Vehicle> vehicles)
        {
            var table = await VerifyTablesAndGetConnection<FleetVehicleType, VehicleLayoutMountingPosition>();
            var ids = GetFleetVehicleIdsSearchString(vehicles);

            // Returns every mounting position of the layouts used by the vehicles' fleet types.
            // DISTINCT removes repeats when several fleet types share a layout, and no IsDeleted
            // filter is applied.
            var query = $@"SELECT DISTINCT mp.*
                FROM FleetVehicleType fvt
                JOIN VehicleLayoutMountingPosition mp on mp.VehicleLayoutId = fvt.VehicleLayoutId
                WHERE fvt.Id in ({ids})";

            return await table.QueryAsync<VehicleLayoutMountingPosition>(query);
        }

        public async Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesForVehicles(IEnumerable<Vehicle> vehicles)
        {
            var table = await VerifyTablesAndGetConnection<FleetVehicleType, VehicleLayoutAxle>();
            var ids = GetFleetVehicleIdsSearchString(vehicles);

            // Same layout lookup as for mounting positions, without the deleted-axle filter used
            // by the depot query.
            var query = $@"SELECT DISTINCT a.*
                FROM FleetVehicleType fvt
                JOIN VehicleLayoutAxle a on a.VehicleLayoutId = fvt.VehicleLayoutId
                WHERE fvt.Id in ({ids})";

            return await table.QueryAsync<VehicleLayoutAxle>(query);
        }

        /// <summary>
        /// Builds the comma-separated id list for the IN clauses; fleet type ids 4, 4 and 9 give
        /// "4,9". The values are integers, so they go straight into the SQL text.
        /// </summary>
        private string GetFleetVehicleIdsSearchString(IEnumerable<Vehicle> vehicles)
        {
            var ids = vehicles.Select(x => x.FleetVehicleTypeId.ToString()).Distinct();
            return string.Join(",", ids);
        }
    }
}
