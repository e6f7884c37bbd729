/*
 * Looks up tire brands and patterns in the local SQLite store for picking tires by size, with
 * optional filtering by a user's size categories and company pattern groups. Each method first
 * ensures the tables it reads exist, through VerifyTableAndGetConnection or
 * VerifyTablesAndGetConnection, and then queries through the connection those calls return. The
 * user-scoped lookups run raw SQL that joins through Company and CompanyUsers. The size-only
 * retread lookup loads whole tables and joins them in memory with LINQ. Every method returns an
 * empty list rather than null when nothing is found.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Threading.Tasks;
using System.Linq;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class MasterSqlLiteRepository : BaseSqlLiteRepository, IMasterSqlLiteRepository
    {
        /// <summary>
        /// Returns the non-deleted patterns of one brand that are used by Toolbox, have a product
        /// in the given size, and are reachable through both the user's size categories and a
        /// pattern group of a company the user belongs to.
        /// </summary>
        public async Task<List<NewTirePattern>> GetNewTirePatternsByIdsAsync(int sizeId, int brandId, System.Guid userId)
        {
            // The connection from the first call is the one that is queried; the two following
            // calls only make sure the remaining joined tables exist, so the SQL cannot fail on a
            // missing table.
            var connection = await VerifyTablesAndGetConnection<NewTireBrand, NewTirePattern, NewTireProduct, NewTirePattern, NewTirePatternGroupPattern>();
            await VerifyTablesAndGetConnection<NewTirePatternGroup, NewTirePatternCategory, UserProfileSizeCategoryModel, SizeCategory, TRACode>();
            await VerifyTablesAndGetConnection<Company, CompanyUsers>();
            // ConcatenatedPatternName appends only the non-empty product attributes to the name;
            // for example Name "X", StarRating "2", PlyRating "16", LoadIndexSingle "152",
            // LoadIndexDual "148", SpeedSymbol "L" and empty others give "X *2 16PR (152/148) L".
            // Because DISTINCT covers this column too, one pattern yields one row per distinct
            // concatenated name. The interpolated {0} writes a literal 0, so only rows with
            // IsDeleted = 0 match.
            var query = $"SELECT DISTINCT t1.[Id] AS [Id], t1.[IsUsedByPS], t1.[IsUsedByTB], t1.[IsUsedByToolbox], t1.[IsValidationEnabled] AS [IsValidationEnabled],  t1.[Name] AS [Name], t1.[NewTireBrandId],\r\n                        t1.[Name] || coalesce(' ' || NULLIF(t2.RubberCompound, ''), '') || coalesce(' *' || NULLIF(t2.StarRating, ''), '') || coalesce(' ' || NULLIF(t2.PlyRating, '') || 'PR', '') || coalesce(' ' || NULLIF(t8.TraName, ''), '') ||\r\n                        CASE WHEN IFNULL(t2.LoadIndexSingle, '') <> '' AND IFNULL(t2.LoadIndexDual, '') = '' THEN ' (' || t2.LoadIndexSingle || ')'\r\n                        \t WHEN IFNULL(t2.LoadIndexSingle, '') = '' AND IFNULL(t2.LoadIndexDual, '') <> '' THEN ' (' || t2.LoadIndexDual || ')'\r\n                        \t WHEN IFNULL(t2.LoadIndexSingle, '') <> '' AND IFNULL(t2.LoadIndexDual, '') <> '' THEN ' (' || t2.LoadIndexSingle || '/' || t2.LoadIndexDual || ')' \r\n                        \t ELSE '' END || coalesce(' ' || NULLIF(t2.SpeedSymbol, ''), '') AS [ConcatenatedPatternName]\r\n                FROM [NewTireBrand] AS t0\r\n                INNER JOIN [NewTirePattern] AS t1\r\n                  ON (t0.[Id] = t1.[NewTireBrandId])\r\n                INNER JOIN [NewTireProduct] AS t2\r\n                  ON (t1.[Id] = t2.[PatternId])\r\n                INNER JOIN [NewTirePatternGroupPattern] AS t3\r\n                  ON (t1.[Id] = t3.[NewTirePatternId])\r\n                INNER JOIN [NewTirePatternGroup] AS t4\r\n                  ON (t3.[NewTirePatternGroupId] = t4.[Id])\r\n                INNER JOIN [NewTirePatternCategory] AS t5\r\n                  ON (t1.[Id] = t5.[NewTirePatternId])\r\n                INNER JOIN [UserProfileSizeCategoryModel] AS t6\r\n                  ON (t5.[Category] = t6.[SizeCategory])\r\n                INNER JOIN [SizeCategory] AS t7\r\n                  ON (t5.[Category] = t7.[Category])\r\n\t\t\t\tINNER JOIN Company AS com \r\n\t\t\t\t  ON (t4.id = com.NewTirePatternGroupId)\r\n\t\t\t\tINNER JOIN CompanyUsers AS comUsr \r\n\t\t\t\t  ON (com.Id = comUsr.CompanyId AND comUsr.UserId = '{userId}')\r\n                LEFT JOIN [TRACode] AS t8\r\n                  ON (t2.TRACodeId = t8.Id)\r\n               WHERE (((t1.[IsUsedByToolbox] = 1) AND (t2.[SizeId] = {sizeId})) AND (t1.[NewTireBrandId] = {brandId}) AND (t6.[UserId] = '{userId}') AND t1.[IsDeleted] = {0})";
            var list = await connection.QueryAsync<NewTirePattern>(query);
            if (list != null && list.Count() > 0)
            {
                // The SQL has no ORDER BY, so sorting by Name happens here in memory.
                return list.OrderBy(x => x.Name).ToList();
            }
            return new List<NewTirePattern>();
        }
        /// <summary>
        /// Size-only variant: keeps brands with at least one Toolbox pattern that has a product of
        /// this size and belongs to a pattern group, with no user or company filtering.
        /// </summary>
        public async Task<List<RetreadBrand>> GetRetreadBrandsBySizeAsync(int sizeId)
        {
            var connection = await VerifyTablesAndGetConnection<RetreadProduct, RetreadPatternGroupPattern, RetreadPatternGroup>();
            var allBrand = await GetAllRetreadBrandAsync();
            var allPattern = await GetAllRetreadPatternAsync();
            // Products, group links and groups are filtered to non-deleted rows before the join;
            // the brand and pattern lists come as the two GetAll methods return them.
            var allProduct = await connection.Table<RetreadProduct>().Where(x => x.IsDeleted == false).ToListAsync();
            var allretreadPatternGroupPattern = await connection.Table<RetreadPatternGroupPattern>().Where(x => x.IsDeleted == false).ToListAsync();
            var allRetreadPatternGroup = await connection.Table<RetreadPatternGroup>().Where(x => x.IsDeleted == false).ToListAsync();
            // Inner joins drop any brand whose pattern lacks a matching product, group link or
            // group, and a brand is yielded once per matching combination.
            var filteredBrands = from retreadbrand in allBrand
                                 join ap in allPattern on retreadbrand.Id equals ap.RetreadBrandId
                                 join rp in allProduct on ap.Id equals rp.PatternId
                                 join rpgp in allretreadPatternGroupPattern on ap.Id equals rpgp.RetreadPatternId
                                 join pg in allRetreadPatternGroup on rpgp.RetreadPatternGroupId equals pg.Id
                                 where (ap.IsUsedByToolbox == true && rp.SizeId == sizeId)
                                 select retreadbrand;
            // Distinct collapses the repeats produced by the joins before sorting by Name.
            var filteredBrandsList = filteredBrands.Distinct().OrderBy(x => x.Name);
            

            if (filteredBrandsList != null)
            {
                return filteredBrandsList.ToList();
            }
            return new List<RetreadBrand>();
        }

        /// <summary>
        /// User-scoped variant of the retread brand lookup, applying the same size-category and
        /// company-membership joins as the new-tire pattern query.
        /// </summary>
        public async Task<List<RetreadBrand>> GetRetreadBrandsBySizeAsync(int sizeId, System.Guid userId)
        {
            var connection = await VerifyTablesAndGetConnection<RetreadBrand, RetreadPattern, RetreadProduct, RetreadPatternGroupPattern, RetreadPatternGroup>();
            await VerifyTablesAndGetConnection<RetreadPatternCategory, UserProfileSizeCategoryModel, SizeCategory, Company, CompanyUsers>();
            // Here SizeCategory is joined on the product's SizeId rather than on the category, and
            // the deletion check applies to the brand, not the pattern.
            var query = $"SELECT DISTINCT t0.[Code], t0.[Id], t0.[IsValidationEnabled], t0.[Name]\r\n            FROM [RetreadBrand] AS t0\r\n            INNER JOIN [RetreadPattern] AS t1\r\n              ON (t0.[Id] = t1.[RetreadBrandId])\r\n            INNER JOIN [RetreadProduct] AS t2\r\n              ON (t1.[Id] = t2.[PatternId])\r\n            INNER JOIN [RetreadPatternGroupPattern] AS t3\r\n              ON (t1.[Id] = t3.[RetreadPatternId])\r\n            INNER JOIN [RetreadPatternGroup] AS t4\r\n              ON (t3.[RetreadPatternGroupId] = t4.[Id])\r\n            INNER JOIN [RetreadPatternCategory] AS t5\r\n              ON (t1.[Id] = t5.[RetreadPatternId])\r\n            INNER JOIN [UserProfileSizeCategoryModel] AS t6\r\n              ON (t5.[Category] = t6.[SizeCategory])\r\n            INNER JOIN [SizeCategory] AS t7\r\n              ON (t2.[SizeId] = t7.[SizeId])\r\n\t\t\tINNER JOIN Company AS com \r\n\t\t\t  ON (t4.Id = com.RetreadPatternGroupId)\r\n\t\t\tINNER JOIN CompanyUsers AS comUsr \r\n\t\t\t  ON (com.Id = comUsr.CompanyId AND comUsr.UserId = '{userId}')\r\n            WHERE (((t1.[IsUsedByToolbox] = 1) AND (t2.[SizeId] = {sizeId})) AND (t6.[UserId] = '{userId}') AND t0.[IsDeleted] = {0})";
            var list = await connection.QueryAsync<RetreadBrand>(query);
            if (list != null)
            {
                // No ORDER BY is applied, so the row order is whatever SQLite returns, unlike the
                // sorted results of the other lookups.
                return list.ToList();
            }
            return new List<RetreadBrand>();
        }

        /// <summary>
        /// Reads every RetreadBrand row, including those marked deleted, sorted by Name; the
        /// size-only retread lookup above uses it as its brand source.
        /// </summary>
        public async Task<List<RetreadBrand>> GetAllRetreadBrandAsync()
        {
            var connection = await VerifyTableAndGetConnection<RetreadBrand>();
            var list = await connection.Table<RetreadBrand>().ToListAsync();
            if (list != null)
            {
                return list.OrderBy(x => x.Name).ToList();
            }
            return new List<RetreadBrand>();
        }
        /// <summary>
        /// Returns all NewTirePattern rows sorted by Name, with no filter on deletion or Toolbox
        /// usage.
        /// </summary>
        public async Task<List<NewTirePattern>> GetAllNewTirePattern()
        {
            var connection = await VerifyTableAndGetConnection<NewTirePattern>();
            var list = await connection.Table<NewTirePattern>().ToListAsync();
            if (list != null)
            {
                return list.OrderBy(x => x.Name).ToList();
            }
            return new List<NewTirePattern>();
        }
        /// <summary>
        /// Returns all NewTireBrand rows sorted by Name, with no deletion filter.
        /// </summary>
        public async Task<List<NewTireBrand>> GetAllNewTireBrandAsync()
        {
            var connection = await VerifyTableAndGetConnection<NewTireBrand>();
            var list = await connection.Table<NewTireBrand>().ToListAsync();
            if (list != null)
            {
                return list.OrderBy(x => x.Name).ToList();
            }
            return new List<NewTireBrand>();
        }
    }
}
