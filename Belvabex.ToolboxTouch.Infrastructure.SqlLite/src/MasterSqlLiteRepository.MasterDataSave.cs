using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Comparer;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using SQLite;
using Version=Belvabex.ToolboxTouch.Domain.Model.Version;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class MasterSqlLiteRepository : BaseSqlLiteRepository, IMasterSqlLiteRepository
    {
        #region User

        /// <summary>
        /// Method for storing the data fetched from server into local database
        /// </summary>
        /// <param name="compusers">List of users to be stored</param>
        /// <param name="lastDate">Check if the method is called for first time or not.</param>
        public async Task SaveUsersByCompany(List<CompanyUsers> compusers, string lastDate)
        {
            var connection = await VerifyTableAndGetConnection<CompanyUsers>();
            // A null or empty lastDate marks the first full load. An empty list on first load
            // falls through to the incremental branch, which does nothing with it. A null list
            // throws at Any().
            if (string.IsNullOrEmpty(lastDate) && compusers.Any())
            {
                // Duplicate UserIds are removed before the bulk insert. The first occurrence of
                // each is kept, so the batch insert does not hit a repeated key.
                compusers = compusers.DistinctBy(x => x.UserId).ToList();
                await InsertAllAsync(compusers);
            }
            else
            {
                // On the incremental path the table is created again; CreateTableAsync leaves an
                // existing table and its rows in place.
                await connection.CreateTableAsync<CompanyUsers>();
                if (compusers.Any())
                {
                    foreach (var item in compusers)
                    {
                        await UpdateUsersLocally(item);
                    }

                }
            }
        }

        private async Task<bool> UpdateUsersLocally(CompanyUsers users){
            var connection = await VerifyTableAndGetConnection<CompanyUsers>();
            // This is an upsert keyed on UserId. UpdateAsync matches by the mapped primary key, so
            // the row is only updated if that key is UserId.
            if (await connection.Table<CompanyUsers>().FirstOrDefaultAsync(x => x.UserId == users.UserId) == null)
            {
                return await connection.InsertAsync(users) > 0;
            }
            else
            {
                return await connection.UpdateAsync(users) > 0;
            }
        }

        /// <summary>
        /// Method for fetching the users list from local database ordered by first name
        /// </summary>
        /// <returns>List of users </returns>
        /// <param name="bFEUser">Is FE user</param>
        public async Task<List<CompanyUsers>> GetUserLocallyAsync(bool bFEUser)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<CompanyUsers>();
            // bFEUser is not used; every stored user is returned, sorted by FirstName.
            var users = await connection.Table<CompanyUsers>()
                                        .OrderBy(e => e.FirstName)
                                        .ToListAsync();
            return users;

        }
        #endregion
        #region Languages

        /// <summary>
        /// Method to get complete list of languages available in local databases
        /// </summary>
        /// <returns>List of languages </returns>
        public async Task<List<Languages>> GetLanguagesAsync()
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<Languages>();

            var languages = await connection.Table<Languages>().ToListAsync();
            return languages;
        }

        #endregion

        #region Version

        /// <summary>
        /// Method to get latest version details
        /// </summary>
        /// <returns>Version details</returns>
        public async Task<Version> GetVersionAsync()
        {
            try
            {
                var connection = await base.VerifyTableAndGetConnection<Version>();

                var version = await connection.Table<Version>()
                                                 .FirstOrDefaultAsync();
                return version;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Method to save the latest version details in local database
        /// </summary>
        /// <param name="version">Version details</param>
        public async Task SaveVersion(Version version)
        {
           // InsertAllAsync drops and recreates the table, so the table holds only this row and
           // GetVersionAsync reads it back.
           await InsertAllAsync(new List<Version> { version });
        }

        #endregion

        #region InitialMasterDataDownload

        /// <summary>
        /// Method to get details of initial master data download
        /// </summary>
        /// <returns></returns>
        public async Task<InitialMasterDownload> GetInitialMasterDataDownloadAsync()
        {
            try
            {
                // This uses SqlConnection directly, without the table check. If the table is
                // missing, the query throws, and the catch turns that into null.
                var res = await SqlConnection.Table<InitialMasterDownload>().FirstOrDefaultAsync();
                return res;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Method to save info about the initial master data download
        /// </summary>
        /// <param name="initialMasterDownload"></param>
        public async Task SaveInitialMasterDataDownload(InitialMasterDownload initialMasterDownload)
        {
            // InsertAllAsync drops and recreates the table, so this row replaces any earlier one.
            await InsertAllAsync(new List<InitialMasterDownload> { initialMasterDownload });
        }

        #endregion

        #region RetreadPatternGroupPatterns

        /// <summary>
        /// Method for storing the data fetched from server into local database
        /// </summary>
        /// <param name="retreadPatternGroupPatterns">List of RetreadPatternGroupPatterns to be stored</param>
        /// <param name="lastDate">Check if the method is called for first time or not.</param>
        public async Task SaveRetreadPatternGroupPatternByCompany(List<RetreadPatternGroupPattern> retreadPatternGroupPatterns, string lastDate)
        {
            var connection = await VerifyTableAndGetConnection<RetreadPatternGroupPattern>();
            // Unlike the users method, this one checks for null on the first-load branch. A null
            // list still reaches Any() in the else branch and throws there.
            if (string.IsNullOrEmpty(lastDate) && retreadPatternGroupPatterns != null && retreadPatternGroupPatterns.Any())
            {
                await InsertAllAsync(retreadPatternGroupPatterns);
            }
            else
            {
                await connection.CreateTableAsync<RetreadPatternGroupPattern>();
                if (retreadPatternGroupPatterns.Any())
                {
                    foreach (var item in retreadPatternGroupPatterns)
                    {
                        await UpdateRetreadPatternGroupPatternsLocally(item);
                    }
                }
            }
        }

        private async Task<bool> UpdateRetreadPatternGroupPatternsLocally(RetreadPatternGroupPattern retreadPatternGroupPattern)
        {
            var connection = await VerifyTableAndGetConnection<RetreadPatternGroupPattern>();
            // The link is identified by the pair of group id and pattern id, so the same pattern
            // can belong to several groups.
            if (await connection.Table<RetreadPatternGroupPattern>().FirstOrDefaultAsync(x => x.RetreadPatternGroupId == retreadPatternGroupPattern.RetreadPatternGroupId && x.RetreadPatternId == retreadPatternGroupPattern.RetreadPatternId) == null)
            {
                return await connection.InsertAsync(retreadPatternGroupPattern) > 0;
            }
            else
            {
                return await connection.UpdateAsync(retreadPatternGroupPattern) > 0;
            }
        }

        #endregion

        #region lookup data

        /// <summary>
        /// Method to store the Damages data available into local database
        /// </summary>
        /// <param name="damages">Damages data</param>
        public async Task SaveDamagesAsync(List<Damage> damages)
        {
            await InsertAllAsync(damages);
        }

        /// <summary>
        /// Method to store the BillingTypes data available into local database
        /// </summary>
        /// <param name="billingTypes">BillingTypes data</param>
        public async Task SaveBillingTypesAsync(List<BillingType> billingTypes)
        {
            await InsertAllAsync(billingTypes);
        }

        /// <summary>
        /// Method to store the OperatingSegments data available into local database
        /// </summary>
        /// <param name="operatingSegments">OperatingSegments data</param>
        public async Task SaveOperatingSegmentsAsync(List<OperatingSegment> operatingSegments)
        {
            await InsertAllAsync(operatingSegments);
        }


        /// <summary>
        /// Method to store the TransportTypes data available into local database
        /// </summary>
        /// <param name="transportTypes">TransportTypes data</param>
        public async Task SaveTransportTypesAsync(List<TransportType> transportTypes)
        {
            await InsertAllAsync(transportTypes);
        }

        /// <summary>
        /// Method to store the PurchasingRoutes data available into local database
        /// </summary>
        /// <param name="purchasingRoutes">PurchasingRoutes data</param>
        public async Task SavePurchasingRoutesAsync(List<PurchasingRoute> purchasingRoutes)
        {
            await InsertAllAsync(purchasingRoutes);
        }

        /// <summary>
        /// Method to store the InfluenceLevels into local database
        /// </summary>
        /// <param name="influencelevels">InfluenceLevels raw data</param>
        public async Task SaveInfluenceLevelsAsync(List<InfluenceLevel> influencelevels)
        {
            await InsertAllAsync(influencelevels);
        }

        /// <summary>
        /// Method to store the VehicleTypes data available into local database
        /// </summary>
        /// <param name="vehicleTypes">VehicleTypes data</param>
        public async Task SaveVehicleTypesAsync(List<VehicleType> vehicleTypes)
        {
            await InsertAllAsync(vehicleTypes);
        }

        /// <summary>
        /// Method to store the VehicleTypesNew data available into local database
        /// </summary>
        /// <param name="vehicleTypesNew">VehicleTypesNew data</param>
        public async Task SaveVehicleTypesNewAsync(List<VehicleTypeNew> vehicleTypesNew)
        {
            await InsertAllAsync(vehicleTypesNew);
        }

        /// <summary>
        /// Method to store the VehicleLayouts data available into local database
        /// </summary>
        /// <param name="vehicleLayouts">VehicleLayouts data</param>
        public async Task SaveVehicleLayoutsAsync(List<VehicleLayout> vehicleLayouts)
        {
            await InsertAllAsync(vehicleLayouts);
        }

        /// <summary>
        /// Method to store the VehicleLayoutMountingposition data available into local database
        /// </summary>
        /// <param name="vehicleLayoutMountingPositions">VehicleLayoutMountingposition data</param>
        public async Task SaveVehicleLayoutMountingPositionAsync(List<VehicleLayoutMountingPosition> vehicleLayoutMountingPositions)
        {
            await InsertAllAsync(vehicleLayoutMountingPositions);
        }

        /// <summary>
        /// Method to store the Sizes data available into local database
        /// </summary>
        /// <param name="sizes">Sizes data</param>
        public async Task SaveSizesAsync(List<Size> sizes)
        {
            await InsertAllAsync(sizes);
        }

        /// <summary>
        /// Method to store the Size category data available into local database
        /// </summary>
        /// <param name="sizeCategory">Size category data</param>
        public async Task SaveSizeCategoryAsync(List<SizeCategory> sizeCategory)
        {
            await InsertAllAsync(sizeCategory);
        }


        #endregion lookup data

        #region NewTireBrand

        /// <summary>
        /// Method to insert new tire brands in database.
        /// </summary>
        /// <returns>The new tire brands async.</returns>
        /// <param name="newTireBrands">Tire brands list.</param>
        /// <param name="lastDate">Last date of sync.</param>
        public async Task SaveNewTireBrandsAsync(List<NewTireBrand> newTireBrands, string lastDate)
        {
            await InsertAllAsync(newTireBrands);
        }

        #endregion NewTireBrand

        #region NewTirepatterns

        /// <summary>
        /// Method fo save NewTire patterns into database
        /// </summary>
        /// <returns>The new tirepatterns async.</returns>
        /// <param name="newTirePatterns">New tire patterns.</param>
        /// <param name="lastDate">Last date of sync.</param>
        public async Task SaveNewTirePatternsAsync(List<NewTirePattern> newTirePatterns, string lastDate)
        {
            await InsertAllAsync(newTirePatterns);
        }
        #endregion

        #region NewTirepatternsCategory

        /// <summary>
        /// Method to save new patterns category details to database
        /// </summary>
        /// <param name="newTirePatternsCategory"></param>
        /// <param name="lastDate"></param>
        public async Task SaveNewTirePatternsCategoryAsync(List<NewTirePatternCategory> newTirePatternsCategory, string lastDate)
        {
            // A first load bulk-inserts the whole list with no per-row checks, so the local table
            // is expected to be empty or cleared beforehand.
            if (string.IsNullOrEmpty(lastDate))
            {
                await InsertAllAsync(newTirePatternsCategory);
                return;
            }
            else
            {
                var connection = await VerifyTableAndGetConnection<NewTirePatternCategory>();
                try
                {
                    if (newTirePatternsCategory != null && newTirePatternsCategory.Count > 0)
                    {
                        // Only the first item's NewTirePatternId is used. Stored categories for
                        // that one pattern are cleared, and the whole batch is assumed to belong
                        // to it. Stored categories of any other pattern in the list are kept and
                        // only upserted.
                        var currentpatternId = newTirePatternsCategory[0].NewTirePatternId;
                        var currentpatternlist = await connection.Table<NewTirePatternCategory>().Where(x => x.NewTirePatternId == currentpatternId).ToListAsync();
                        foreach (var pattern in currentpatternlist)
                        {
                            var sql = "delete from NewTirePatternCategory where NewTirePatternId = ? and Category = ?";
                            await connection.ExecuteAsync(sql, pattern.NewTirePatternId, pattern.Category);
                        }

                    }

                    // If newTirePatternsCategory is null, this loop throws, and the empty catch
                    // swallows it, so a null list is a silent no-op.
                    foreach (var item in newTirePatternsCategory)
                    {
                        var categoryToInsert = item;
                        // Existence is checked on both NewTirePatternId and Category. Because the
                        // delete above already removed that pattern's rows, items of the first
                        // pattern always go through the insert branch.
                        if (await connection.Table<NewTirePatternCategory>().FirstOrDefaultAsync(x => x.NewTirePatternId == categoryToInsert.NewTirePatternId && x.Category == categoryToInsert.Category) != null)
                        {
                            
                            await connection.UpdateAsync(categoryToInsert);
                        }
                        else
                        {
                            await connection.InsertAsync(categoryToInsert);
                        }
                    }

                }
                catch (System.Exception)
                {

                }
            }
        }

        /// <summary>
        /// Method to save retread patterns category details to database
        /// </summary>
        /// <param name="newTirePatternsCategory"></param>
        /// <param name="lastDate"></param>
        public async Task SaveRetreadPatternsCategoryAsync(List<RetreadPatternCategory> newTirePatternsCategory, string lastDate)
        {
            if (string.IsNullOrEmpty(lastDate))
            {
                await InsertAllAsync(newTirePatternsCategory);
                return;
            }
            else
            {
                var connection = await VerifyTableAndGetConnection<RetreadPatternCategory>();
                try
                {
                    if (newTirePatternsCategory != null && newTirePatternsCategory.Count > 0)
                    {
                        // As in the new-tire version, only the first item's RetreadPatternId
                        // decides which stored categories are removed before re-adding.
                        var currentpatternId = newTirePatternsCategory[0].RetreadPatternId;
                        var currentpatternlist = await connection.Table<RetreadPatternCategory>().Where(x => x.RetreadPatternId == currentpatternId).ToListAsync();
                        foreach (var pattern in currentpatternlist)
                        {
                            var sql = "delete from RetreadPatternCategory where RetreadPatternId = ? and Category = ?";
                            await connection.ExecuteAsync(sql, pattern.RetreadPatternId, pattern.Category);
                        }
                    }

                    foreach (var item in newTirePatternsCategory)
                    {
                        var categoryToInsert = item;
                        // This lookup matches on both RetreadPatternId and Category, so each
                        // category of a pattern is inserted unless that same pair already exists.
                        if (await connection.Table<RetreadPatternCategory>().FirstOrDefaultAsync(x => x.RetreadPatternId == categoryToInsert.RetreadPatternId && x.Category == categoryToInsert.Category) != null)
                        {
                            await connection.UpdateAsync(categoryToInsert);
                        }
                        else
                        {
                            await connection.InsertAsync(categoryToInsert);
                        }
                    }

                }
                catch (System.Exception)
                {

                }
            }
        }

        #endregion NewTirePatterns

        #region NewTirepatternGroups

        /// <summary>
        /// Method to save new tire pattern groups details to database
        /// </summary>
        /// <param name="NewTirePatternGroups"></param>
        /// <param name="lastDate"></param>
        public async Task SaveNewTirePatternGroupsByCompany(List<NewTirePatternGroup> NewTirePatternGroups, string lastDate)
        {

            // On first load the list is bulk-inserted. Later loads upsert each group by Id,
            // checking existence one row at a time, so every item costs a query plus a write.
            if (string.IsNullOrEmpty(lastDate))
            {
                await InsertAllAsync(NewTirePatternGroups);
            }
            else
            {
                var connection = await VerifyTableAndGetConnection<NewTirePatternGroup>();
                foreach (var item in NewTirePatternGroups)
                {
                    var _newTirePatternGroups = item;
                    // A copy is held in a local variable so the expression tree captures this
                    // item's value for the lookup.
                    if (await connection.Table<NewTirePatternGroup>().FirstOrDefaultAsync(x => x.Id == _newTirePatternGroups.Id) != null)
                    {
                        await connection.UpdateAsync(_newTirePatternGroups);
                    }
                    else
                    {
                        await connection.InsertAsync(_newTirePatternGroups);
                    }
                }
            }

        }

        #endregion NewTirepatternGroups

        #region NewTireProducts

        /// <summary>
        /// Method to save New Tire products details to database
        /// </summary>
        /// <param name="newTireProducts"></param>
        /// <param name="lastDate"></param>
        public async Task SaveNewTireProductsAsync(List<NewTireProduct> newTireProducts, string lastDate)
        {
            await InsertAllAsync(newTireProducts);
        }


        #endregion NewTireProducts

        #region NewTirePatternGroupPatterns

        /// <summary>
        /// Method to save new tire pattern group patterns details to database
        /// </summary>
        /// <param name="NewTirePatternGroupPatterns"></param>
        /// <param name="lastDate"></param>
        public async Task SaveNewTirePatternGroupPatternsByCompany(List<NewTirePatternGroupPattern> NewTirePatternGroupPatterns, string lastDate)
        {
            // Same pattern as the pattern groups above: bulk insert on first load, then an upsert
            // by Id for each row.
            if (string.IsNullOrEmpty(lastDate))
            {
                await InsertAllAsync(NewTirePatternGroupPatterns);
            }
            else
            {
                var connection = await VerifyTableAndGetConnection<NewTirePatternGroupPattern>();
                foreach (var item in NewTirePatternGroupPatterns)
                {
                    var _newTirePatternGroupPatterns = item;
                    if (await connection.Table<NewTirePatternGroupPattern>().FirstOrDefaultAsync(x => x.Id == _newTirePatternGroupPatterns.Id) != null)
                    {
                        await connection.UpdateAsync(_newTirePatternGroupPatterns);
                    }
                    else
                    {
                        await connection.InsertAsync(_newTirePatternGroupPatterns);
                    }
                }
            }
        }

        #endregion

        #region Languages

        /// <summary>
        /// Method to save availble languages from the server to local database
        /// </summary>
        /// <param name="languagesList"></param>
        public async Task SaveLanguagesAsync(List<Languages> languagesList)
        {
            await InsertAllAsync(languagesList);
        }

        #endregion Languages

        #region Retreadbrand

        /// <summary>
        /// Method to insert retread brands in database.
        /// </summary>
        /// <param name="retreadBrands">Retread brands list.</param>
        /// <param name="lastDate">Last date of sync.</param>
        public async Task SaveRetreadBrandsAsync(List<RetreadBrand> retreadBrands, string lastDate)
        {
            await InsertAllAsync(retreadBrands);
        }

        #endregion Retreadbrand

        #region Retread Product

        public async Task SaveRetreadProductsAsync(List<RetreadProduct> retreadProducts, string lastDate)
        {
            await InsertAllAsync(retreadProducts);
        }

        #endregion

        #region Retread Pattern

        /// <summary>
        /// Method to save retread patterns details to database.
        /// </summary>
        /// <param name="retreadPatterns">patterns list.</param>
        /// <param name="lastDate">Last date of sync.</param>
        public async Task SaveRetreadPatternsAsync(List<RetreadPattern> retreadPatterns, string lastDate)
        {
            await InsertAllAsync(retreadPatterns);
        }

        #endregion Retread Pattern

        #region Retreadpatterngroups

        /// <summary>
        /// Method to save retread patterns group details to database
        /// </summary>
        /// <param name="retreadPatternGroups"></param>
        /// <param name="lastDate"></param>
        public async Task SaveRetreadPatternGroupsByCompany(List<RetreadPatternGroup> retreadPatternGroups, string lastDate)
        {

            // Same pattern as the other group saves: bulk insert when lastDate is empty, otherwise
            // an upsert by Id.
            if (string.IsNullOrEmpty(lastDate))
            {
                await InsertAllAsync(retreadPatternGroups);
            }
            else
            {
                var connection = await VerifyTableAndGetConnection<RetreadPatternGroup>();
                foreach (var item in retreadPatternGroups)
                {
                    var _retreadPatternGroups = item;
                    if (await connection.Table<RetreadPatternGroup>().FirstOrDefaultAsync(x => x.Id == _retreadPatternGroups.Id) != null)
                    {
                        await connection.UpdateAsync(_retreadPatternGroups);
                    }
                    else
                    {
                        await connection.InsertAsync(_retreadPatternGroups);
                    }
                }
            }

        }

        #endregion Retreadpatterngroups

        #region Country

        /// <summary>
        /// Method to save country details to database
        /// </summary>
        /// <param name="countries"></param>
        public async Task SaveCountries(List<Country> countries)
        {
            await InsertAllAsync(countries);
        }

        #endregion Country

        #region DeleteTransactions

        /// <summary>
        /// Deletes the new tire brands async.
        /// </summary>
        /// <returns>The new tire brands async.</returns>
        public async Task DeleteNewTireBrand()
        {
            var connection = await VerifyTableAndGetConnection<NewTireBrand>();
            // Clears every row and keeps the table, so later saves can bulk-insert without
            // conflicts.
            var sql = "delete from NewTireBrand";
            await connection.ExecuteAsync(sql);
        }

        /// <summary>
        /// Method to clear complete tire products data from local database
        /// </summary>
        public async Task DeleteNewTireProduct()
        {
            var connection = await base.VerifyTableAndGetConnection<NewTireProduct>();

            // Clears every row and keeps the table, so later saves can bulk-insert without
            // conflicts.
            var sql = "delete from NewTireProduct";
            await connection.ExecuteAsync(sql);
        }


        /// <summary>
        /// Method to clear complete tires patterns from local database
        /// </summary>
        public async Task DeleteNewTirePattern()
        {
            var connection = await VerifyTableAndGetConnection<NewTirePattern>();
            // Clears every row and keeps the table, so later saves can bulk-insert without
            // conflicts.
            var sql = "delete from NewTirePattern";
            await connection.ExecuteAsync(sql);
        }




        #endregion DeleteTransactions

        #region Currency

        /// <summary>
        /// Method to save currecny details to database
        /// </summary>
        /// <param name="currencies"></param>
        public async Task SaveCurrencies(List<Currency> currencies)
        {
            await InsertAllAsync(currencies);
        }

        #endregion Currency

        #region Vehicle Manufacturer

        /// <summary>
        /// Saves the vehicle manufacturers.
        /// </summary>
        /// <param name="vehicleManufacturers">Vehicle manufacturers.</param>
        /// <param name="isInitialSave">Whether this is the initial save.</param>
        public async Task SaveVehicleManufacturers(List<Maker> vehicleManufacturers, bool isInitialSave)
        {
            // On the initial save the makers are inserted as given, including any flagged
            // IsDeleted. Only later syncs act on that flag.
            if (isInitialSave)
            {
                await InsertAllAsync(vehicleManufacturers);
            }
            else
            {
                var connection = await VerifyTableAndGetConnection<Maker>();
                // Makers flagged IsDeleted are removed locally instead of being stored.
                var deletedVehicleManufacturers = (from v in vehicleManufacturers where v.IsDeleted select v).ToList();
                // Each delete is awaited in turn, so they all finish before the
                // InsertOrReplaceAllAsync call below runs.
                foreach (var d in deletedVehicleManufacturers)
                {
                    await connection.Table<Maker>().DeleteAsync(m => m.Id == d.Id);
                }
                // The IdEqualityComparer matches rows by Id, so any row whose Id appears among the
                // deleted ones is left out of the insert-or-replace, even if it is a different
                // instance.
                var manufacturersToAddOrUpdate = vehicleManufacturers.Except(deletedVehicleManufacturers, new IdEqualityComparer());

                // Insert-or-replace both adds new makers and overwrites existing ones that share
                // the same key, so no separate existence check is needed on this path.
                await connection.InsertOrReplaceAllAsync(manufacturersToAddOrUpdate);
            }
        }

        #endregion Vehicle Manufacturer

        #region Vehicle Models
        /// <summary>
        /// Saves the vehicle models.
        /// </summary>
        /// <param name="models">Vehicle models.</param>
        public async Task SaveModels(List<Domain.Model.Model> models)
        {
            await InsertAllAsync(models);
            
        }

        #endregion Vehicle Models

        #region Company

        /// <summary>
        /// Method to save company details to database
        /// </summary>
        /// <param name="companies"></param>
        public async Task SaveCompanies(List<Company> companies, string lastDate)
        {
            // lastDate is not used here either; the companies are always bulk-inserted.
            await InsertAllAsync(companies);
        }

        #endregion Company

        #region DeleteTransactions

        /// <summary>
        /// Deletes the retread brand async.
        /// </summary>
        public async Task DeleteRetreadBrand()
        {
            var connection = await VerifyTableAndGetConnection<RetreadBrand>();
            // Clears every row and keeps the table, so later saves can bulk-insert without
            // conflicts.
            var sql = "delete from RetreadBrand";
            await connection.ExecuteAsync(sql);

        }
        /// <summary>
        /// Deletes the retread Pattern.
        /// </summary>
        public async Task DeleteRetreadPattern()
        {
            var connection = await VerifyTableAndGetConnection<RetreadPattern>();
            // Clears every row and keeps the table, so later saves can bulk-insert without
            // conflicts.
            var sql = "delete from RetreadPattern";
            await connection.ExecuteAsync(sql);
        }


        /// <summary>
        /// Method to clear complete Retread products data from local database
        /// </summary>
        public async Task DeleteRetreadProduct()
        {
            var connection = await base.VerifyTableAndGetConnection<RetreadProduct>();

            // Clears every row and keeps the table, so later saves can bulk-insert without
            // conflicts.
            var sql = "delete from RetreadProduct";
            await connection.ExecuteAsync(sql);
        }




        #endregion DeleteTransactions
    }
}
