/*
 * Serves read-only lookups of reference data from a local SQLite store: vehicle layouts and their
 * mounting positions, damages, billing types, operating segments, purchasing routes, transport
 * types, countries, companies, tire brands, patterns, products and sizes. Every method first
 * awaits VerifyTableAndGetConnection or VerifyTablesAndGetConnection for the entity types it
 * reads, then queries through the connection that call returns. Most language-dependent lookups
 * keep only rows whose LanguageCode equals the caller's language. A few methods catch every
 * exception and return an empty list or null instead, while the rest let failures reach the
 * caller.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class MasterSqlLiteRepository : BaseSqlLiteRepository, IMasterSqlLiteRepository
    {
        #region Get Libraries
        /// <summary>
        /// The filter needs both Id and LanguageCode to match, so an existing Id asked for in
        /// another language yields null from FirstOrDefaultAsync.
        /// </summary>
        public async Task<VehicleLayout> GetVehicleLayoutAsync(int vehicleLayoutId, string currentUserLanguage)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<VehicleLayout>();
            return await connection.Table<VehicleLayout>().FirstOrDefaultAsync(x => x.Id == vehicleLayoutId && x.LanguageCode == currentUserLanguage);
        }


        /// <summary>
        /// Returns every layout in the given language, sorted by VehicleLayoutName. If the query
        /// result is null, an empty list is returned instead.
        /// </summary>
        public async Task<List<VehicleLayout>> GetVehicleLayoutAsync(string currentUserLanguage)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<VehicleLayout>();
            var vehiclelayouts = await connection.Table<VehicleLayout>().Where(x => x.LanguageCode == currentUserLanguage).ToListAsync();

            if (vehiclelayouts != null)
                return vehiclelayouts.OrderBy(x => x.VehicleLayoutName).ToList();

            return new List<VehicleLayout>();
        }

        /// <summary>
        /// Returns string.Empty rather than null when no company has this Id.
        /// </summary>
        public async Task<string> GetCompanyNameByCompanyId(int companyId)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<Company>();
            var company = await connection.Table<Company>().FirstOrDefaultAsync(x => x.Id == companyId);

            if (company != null)
            {
                return company.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Rows come back in the order the query returns them, with no sorting. An unknown layout
        /// Id gives an empty list.
        /// </summary>
        public async Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsAsync(int vehicleLayoutId)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<VehicleLayoutMountingPosition>();
            return await connection.Table<VehicleLayoutMountingPosition>().Where(x => x.VehicleLayoutId == vehicleLayoutId).ToListAsync();
        }

        /// <summary>
        /// The joins run Vehicle, FleetVehicleType, VehicleLayout and then mounting position. The
        /// result is every position on layouts used by active, non-deleted vehicles of a
        /// non-deleted fleet type in the depot. All four tables are verified because the query
        /// reads each one.
        /// </summary>
        public async Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsByDepotAsync(int depotId)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTablesAndGetConnection<Vehicle, FleetVehicleType, VehicleLayout, VehicleLayoutMountingPosition>();
            // DISTINCT collapses the repeats that the joins produce. For example, three vehicles
            // sharing one layout with six positions give 18 joined rows but only six distinct
            // results. The ? placeholder receives depotId as a bound parameter.
            string query = @"SELECT DISTINCT MP.*
                            FROM Vehicle V
                            INNER JOIN FleetVehicleType FVT ON V.FleetVehicleTypeId = FVT.Id
                            INNER JOIN VehicleLayout VL ON VL.Id = FVT.VehicleLayoutId
                            INNER JOIN VehicleLayoutMountingPosition MP ON MP.VehicleLayoutId = VL.Id
                            WHERE DepotId = ? AND V.IsActive = true AND V.IsDeleted = false AND FVT.IsDeleted = false";
            return await connection.QueryAsync<VehicleLayoutMountingPosition>(query, depotId);
        }
        /// <summary>
        /// Does the same lookup as GetVehicleLayoutMountingPositionsAsync but leaves out rows whose
        /// MountingPositionCode is "SP".
        /// </summary>
        public async Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsWithoutSPAsync(int vehicleLayoutId)
        {
            List<VehicleLayoutMountingPosition> result = new List<VehicleLayoutMountingPosition>();

            // result is replaced only after the query finishes. Any exception, including one from
            // the table check, therefore leaves the empty list to be returned.
            try
            {
                IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<VehicleLayoutMountingPosition>();
                result =  await connection.Table<VehicleLayoutMountingPosition>().Where(x => x.VehicleLayoutId == vehicleLayoutId && x.MountingPositionCode != "SP").ToListAsync();
            }
            catch (System.Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// The filter is chosen from CurrentUser.DamageCategory. Damage keeps only rows of the
        /// Damage category. Wear, and any other value, fall through to all rows in the user's
        /// language whatever their category.
        /// </summary>
        public async Task<List<Damage>> GetDamagesAsync(User CurrentUser)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<Damage>();

            if (CurrentUser.DamageCategory == (int)DamageScreenCategory.Wear)
            {
                return await connection.Table<Damage>().Where(x => x.LanguageCode == CurrentUser.LanguageCode).ToListAsync();
            }
            else if (CurrentUser.DamageCategory == (int)DamageScreenCategory.Damage)
            {
                return await connection.Table<Damage>().Where(x => x.Category == (int)DamageScreenCategory.Damage && x.LanguageCode == CurrentUser.LanguageCode).ToListAsync();
            }

            return await connection.Table<Damage>().Where(x => x.LanguageCode == CurrentUser.LanguageCode).ToListAsync();
        }

        /// <summary>
        /// Keeps Wear-category damages in the user's language and drops those flagged
        /// IncludeAsIrregularWearInTTMS.
        /// </summary>
        public async Task<List<Damage>> GetDamagesForTTMSAsync(User CurrentUser)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<Damage>();

            return await connection.Table<Damage>().Where(x => x.Category == (int)DamageScreenCategory.Wear && x.LanguageCode == CurrentUser.LanguageCode && x.IncludeAsIrregularWearInTTMS == false).ToListAsync();
        }

        /// <summary>
        /// Uses the same filter as GetDamagesForTTMSAsync without the IncludeAsIrregularWearInTTMS
        /// exclusion, so its result contains that method's result.
        /// </summary>
        public async Task<List<Damage>> GetDamagesForTTMSFullAsync(User CurrentUser)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<Damage>();

            return await connection.Table<Damage>().Where(x => x.Category == (int)DamageScreenCategory.Wear && x.LanguageCode == CurrentUser.LanguageCode).ToListAsync();
        }

        /// <summary>
        /// Has no category filter and returns every damage row in the user's language, the same set
        /// that GetDamagesAsync returns for a Wear user.
        /// </summary>
        public async Task<List<Damage>> GetFullDamagesForTTMSAsync(User CurrentUser)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<Damage>();

            return await connection.Table<Damage>().Where(x => x.LanguageCode == CurrentUser.LanguageCode).ToListAsync();
        }

        /// <summary>
        /// This and the next four list lookups need an exact LanguageCode match. A language with no
        /// rows gives an empty list, and no other language is used in its place.
        /// </summary>
        public async Task<List<BillingType>> GetBillingTypesAsync(string userLanguageCode)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<BillingType>();
            return await connection.Table<BillingType>().Where(x => x.LanguageCode == userLanguageCode).ToListAsync();
        }

        public async Task<List<InfluenceLevel>> GetInfluenceLevelsAsync(string userLanguageCode)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<InfluenceLevel>();
            return await connection.Table<InfluenceLevel>().Where(x => x.LanguageCode == userLanguageCode).ToListAsync();
        }

        public async Task<List<OperatingSegment>> GetOperatingSegmentsAsync(string userLanguageCode)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<OperatingSegment>();
            return await connection.Table<OperatingSegment>().Where(x => x.LanguageCode == userLanguageCode).ToListAsync();
        }

        public async Task<List<PurchasingRoute>> GetPurchasingRoutesAsync(string userLanguageCode)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<PurchasingRoute>();
            return await connection.Table<PurchasingRoute>().Where(x => x.LanguageCode == userLanguageCode).ToListAsync();
        }

        public async Task<List<TransportType>> GetTransportTypesAsync(string userLanguageCode)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<TransportType>();
            return await connection.Table<TransportType>().Where(x => x.LanguageCode == userLanguageCode).ToListAsync();
        }

        /// <summary>
        /// Countries are not filtered by language, so every row is returned.
        /// </summary>
        public async Task<List<Country>> GetCountriesAsync()
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<Country>();
            return await connection.Table<Country>().ToListAsync();
        }

        /// <summary>
        /// Returns null when no country has this Id.
        /// </summary>
        public async Task<Country> GetCountryAsync(int countryId)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<Country>();
            return await connection.Table<Country>().FirstOrDefaultAsync(x => x.Id == countryId);
        }

        /// <summary>
        /// Keeps only companies with FleetCanBeAssigned set. On any exception the method returns
        /// null rather than an empty list, so callers must check for null.
        /// </summary>
        public async Task<List<Company>> GetCompaniesAsync()
        {
            try
            {
                IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<Company>();
                return await connection.Table<Company>().Where(e => e.FleetCanBeAssigned == true).ToListAsync();
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Like the other single lookups by Id and language below, this returns null when either
        /// value does not match.
        /// </summary>
        public async Task<OperatingSegment> GetOperatingSegmentAsync(int operatingSegmentId, string userLanguageCode)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<OperatingSegment>();
            return await connection.Table<OperatingSegment>().FirstOrDefaultAsync(x => x.Id == operatingSegmentId && x.LanguageCode == userLanguageCode);
        }

        public async Task<BillingType> GetBillingTypeAsync(int billingTypeId, string userLanguageCode)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<BillingType>();
            return await connection.Table<BillingType>().FirstOrDefaultAsync(x => x.Id == billingTypeId && x.LanguageCode == userLanguageCode);
        }

        public async Task<PurchasingRoute> GetPurchasingRouteAsync(int purchasingRouteId, string userLanguageCode)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<PurchasingRoute>();
            return await connection.Table<PurchasingRoute>().FirstOrDefaultAsync(x => x.Id == purchasingRouteId && x.LanguageCode == userLanguageCode);
        }

        public async Task<TransportType> GetTransportTypeAsync(int transportTypeId, string userLanguageCode)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<TransportType>();
            return await connection.Table<TransportType>().FirstOrDefaultAsync(x => x.Id == transportTypeId && x.LanguageCode == userLanguageCode);
        }

        /// <summary>
        /// The lookups by Id here and below do not filter on IsDeleted, so they can return rows
        /// that the list methods under Master Data leave out.
        /// </summary>
        public async Task<NewTireBrand> GetNewTireBrandAsync(int brandId)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<NewTireBrand>();
            return await connection.Table<NewTireBrand>().FirstOrDefaultAsync(x => x.Id == brandId);
        }

        public async Task<RetreadBrand> GetRetreadBrandAsync(int brandId)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<RetreadBrand>();
            return await connection.Table<RetreadBrand>().FirstOrDefaultAsync(x => x.Id == brandId);
        }

        public async Task<NewTireProduct> GetNewTireProductAsync(int newTireProductId)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<NewTireProduct>();
            return await connection.Table<NewTireProduct>().FirstOrDefaultAsync(x => x.Id == newTireProductId);
        }

        /// <summary>
        /// Matches on the size, brand and pattern Ids together. If several products share that
        /// triple, the first row the query yields is returned.
        /// </summary>
        public async Task<NewTireProduct> GetNewTireProductByIdsAsync(int sizeId, int brandId, int patternId)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<NewTireProduct>();
            return await connection.Table<NewTireProduct>().FirstOrDefaultAsync(x => x.SizeId == sizeId && x.BrandId == brandId && x.PatternId == patternId);
        }

        public async Task<Size> GetSizeAsync(int sizeId)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<Size>();
            return await connection.Table<Size>().FirstOrDefaultAsync(x => x.Id == sizeId);
        }

        /// <summary>
        /// Returns all size categories sorted by SizeId, or an empty list if the query result is
        /// null.
        /// </summary>
        public async Task<IReadOnlyCollection<SizeCategory>> GetAllSizeCatogoryAsync()
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<SizeCategory>();
            var sizeCategorys = await connection.Table<SizeCategory>().ToListAsync();

            if (sizeCategorys != null)
                return sizeCategorys.OrderBy(x => x.SizeId).ToList();

            return new List<SizeCategory>();
        }
        #endregion

        #region Master Data
        /// <summary>
        /// Leaves out deleted brands and sorts the rest by Id. If the query result is null, an
        /// empty list is returned.
        /// </summary>
        public async Task<IReadOnlyCollection<NewTireBrand>> GetNewTireBrandsAsync()
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<NewTireBrand>();
            var newTireBrands = await connection.Table<NewTireBrand>().Where(x => x.IsDeleted == false).ToListAsync();

            if (newTireBrands != null)
                return newTireBrands.OrderBy(x => x.Id).ToList();

            return new List<NewTireBrand>();
        }

        /// <summary>
        /// Get all new tire patterns
        /// </summary>
        /// <returns>
        /// NewTirePatterns
        /// </returns>
        public async Task<IReadOnlyCollection<NewTirePattern>> GetNewTirePatternsAsync()
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<NewTirePattern>();
            var newTirePatterns = await connection.Table<NewTirePattern>().Where(x => x.IsDeleted == false).ToListAsync();

            if (newTirePatterns != null)
                return newTirePatterns.OrderBy(x => x.Id).ToList();

            // When the query result is null, this method returns null, whereas
            // GetNewTireBrandsAsync returns an empty list in the same case.
            return null;
        }

        /// <summary>
        /// Gets psr patterns.
        /// </summary>
        /// <returns>
        /// NewTirePatterns
        /// </returns>
        public async Task<List<NewTirePattern>> GetPSRNewTirePatternsByBrandIdAsync(int brandId)
        {
            await GetNewTirePatternsAsync();

            IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<NewTirePattern>();
            // Keeps patterns of the given brand flagged IsUsedByPS. No IsDeleted filter is
            // applied, so these two conditions alone decide which rows are returned.
            var newTirePatterns = await connection.Table<NewTirePattern>().Where(x => x.IsUsedByPS == true && x.NewTireBrandId == brandId).ToListAsync();

            return newTirePatterns;
        }

        public async Task<NewTireProductCompanyItem> GetNewTireProductByItemCodeandCompanyCodeAsync(string itemCode, string companyCode)
        {
            try
            {
                IToolboxAsyncSqliteConnection connection = await VerifyTableAndGetConnection<NewTireProductCompanyItem>();
                // All non-deleted rows are loaded into memory, because the codes are compared as
                // numbers after conversion from text. That comparison is done in LINQ to Objects
                // rather than in the table query.
                var filterData = await connection.Table<NewTireProductCompanyItem>().Where(a => a.IsDeleted == false).ToListAsync();
                // Trailing spaces are trimmed and both sides are converted to Int64. For example,
                // a stored ItemCode "00123  " matches itemCode "123" because both become 123. A
                // non-numeric or overflowing code raises an exception that the catch below turns
                // into null. This applies to any row's ItemCode, to a CompanyCode checked on a row
                // whose item code matched, or to either argument. Rows with empty codes are
                // skipped before conversion.
                return filterData.Where(a => !string.IsNullOrEmpty(a.ItemCode) && System.Convert.ToInt64(a.ItemCode.TrimEnd()) == System.Convert.ToInt64(itemCode)).Where(b => !string.IsNullOrEmpty(b.CompanyCode) && System.Convert.ToInt64(b.CompanyCode.TrimEnd()) == System.Convert.ToInt64(companyCode)).ToList().FirstOrDefault();
            }
            catch (System.Exception)
            {
                // Any failure, including a format or overflow error in the code conversion,
                // returns null, just as a missing match does.
                return null;
            }
        }

        public async Task<IReadOnlyCollection<Size>> GetSizesForNewTireProductsAsync()
        {
            // Size, NewTireProduct and NewTirePattern are all verified because the query joins all
            // three.
            IToolboxAsyncSqliteConnection connection = await VerifyTablesAndGetConnection<Size, NewTireProduct, NewTirePattern>();
            // Keeps sizes of products whose pattern has IsUsedByToolbox set. GROUP BY Size.Name
            // returns one row per size name, sorted by name. For example, a size used by two
            // products with different patterns appears once.
            string query = $@"select Size.* from Size, newtireproduct prod, newtirepattern pat
                 where pat.IsUsedByToolbox = 1
                 and pat.Id = prod.PatternId
                 and Size.Id = prod.SizeId
                 group by Size.Name
                 order by Size.Name";
            List<Size> Sizes = await connection.QueryAsync<Size>(query);
            // When the query returns rows, they are copied into a new list. When it returns none,
            // a new empty list is returned.
            if (Sizes.Count() > 0)
            {
                return Sizes.ToList();
            }
            return new List<Size>();
        }
        #endregion
    }
}
