/*
 * Looks up tire brands and tread patterns for new and retread tires in the local SQLite store,
 * filtered by tire size, brand and, in two lookups, by the user's size categories and company
 * membership. Each method first calls VerifyTableAndGetConnection or VerifyTablesAndGetConnection
 * for the tables it reads and queries through the connection that call returns. The brand lookup
 * and the retread pattern lookup run raw SQL joins with positional parameters. The new-tire
 * pattern lookup loads whole tables into memory and joins them with LINQ. Most methods return an
 * empty list or a blank object when nothing is found, but GetRetreadPatternAsync can return null.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Linq;
using System.Collections.Generic;
using SQLite;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class MasterSqlLiteRepository : BaseSqlLiteRepository, IMasterSqlLiteRepository
    {
        /// <summary>
        /// Returns brands with a Toolbox-used, non-deleted-brand pattern that has a product in the
        /// given size. The pattern's category must match one of the user's profile size categories,
        /// and its pattern group must be assigned to a company the user belongs to.
        /// </summary>
        public async Task<List<NewTireBrand>> GetNewTireBrandsBySizeAsync(int sizeId, Guid userId)
        {
            // Only the first call's connection is kept; the next two calls just make sure the
            // other joined tables exist before the SQL runs.
            IToolboxAsyncSqliteConnection connection = await this.VerifyTablesAndGetConnection<NewTireBrand, NewTirePattern, NewTireProduct, NewTirePattern, NewTirePatternGroupPattern>();
            await this.VerifyTablesAndGetConnection<NewTirePatternGroup, NewTirePatternCategory, UserProfileSizeCategoryModel, SizeCategory, Company>();
            await this.VerifyTableAndGetConnection<CompanyUsers>();
            string query = @"SELECT DISTINCT t0.[Code], t0.[Id], t0.[IsValidationEnabled], t0.[Name]
                FROM [NewTireBrand] AS t0
                INNER JOIN [NewTirePattern] AS t1
                  ON (t0.[Id] = t1.[NewTireBrandId])
                INNER JOIN [NewTireProduct] AS t2
                  ON (t1.[Id] = t2.[PatternId])
                INNER JOIN [NewTirePatternGroupPattern] AS t3
                  ON (t1.[Id] = t3.[NewTirePatternId])
                INNER JOIN [NewTirePatternGroup] AS t4
                  ON (t3.[NewTirePatternGroupId] = t4.[Id])
                INNER JOIN [NewTirePatternCategory] AS t5
                  ON (t1.[Id] = t5.[NewTirePatternId]) 
                INNER JOIN [UserProfileSizeCategoryModel] AS t6
                  ON (t5.[Category] = t6.[SizeCategory])
                INNER JOIN [SizeCategory] AS t7
                  ON (t6.[SizeCategory] = t7.[Category])
				 INNER JOIN Company AS com 
				  ON (t4.id = com.NewTirePatternGroupId)
				INNER JOIN CompanyUsers AS comUsr 
				  ON (com.Id = comUsr.CompanyId AND comUsr.UserId = ?)
                WHERE ((t1.[IsUsedByToolbox] = 1) AND (t2.[SizeId] = ?) AND (t6.[UserId] = ?) AND t0.[IsDeleted] = 0)";
            // Arguments bind to the ? markers in text order: the CompanyUsers join condition comes
            // before the WHERE clause, so the order is userId, sizeId, then userId again. DISTINCT
            // collapses the many joined rows each brand produces, one per matching product, group
            // link and category.
            var result = await connection.QueryAsync<NewTireBrand>(query, userId, sizeId, userId);
            if (result != null && result.Count() > 0)
            {
                // Sorting by name happens in memory after the query, not in SQL.
                return result.OrderBy(x => x.Name).ToList();
            }
            return new List<NewTireBrand>();
        }

        /// <summary>
        /// Deleted rows are not excluded here, and a missing id yields a new, empty NewTirePattern
        /// instead of null.
        /// </summary>
        public async Task<NewTirePattern> GetNewTirePatternAsync(int patternId)
        {
            var connection = await this.VerifyTableAndGetConnection<NewTirePattern>();
            var result = await connection
                .Table<NewTirePattern>()
                .FirstOrDefaultAsync(x => x.Id == patternId);
            if (result != null)
            {
                return result;
            }
            return new NewTirePattern();
        }

        public async Task<List<NewTirePatternCategory>> GetAllNewTirePatternCategoryAsync()
        {
            var connection = await this.VerifyTableAndGetConnection<NewTirePatternCategory>();
            return await connection.Table<NewTirePatternCategory>().ToListAsync();
        }

        public async Task<List<RetreadPatternCategory>> GetAllRetreadPatternCategoryAsync()
        {
            var connection = await this.VerifyTableAndGetConnection<RetreadPatternCategory>();
            return await connection.Table<RetreadPatternCategory>().ToListAsync();
        }

        /// <summary>
        /// Unlike GetNewTirePatternAsync, this excludes deleted rows and returns null when no row
        /// matches.
        /// </summary>
        public async Task<RetreadPattern> GetRetreadPatternAsync(int patternId)
        {
            var connection = await this.VerifyTableAndGetConnection<RetreadPattern>();
            return await connection
                .Table<RetreadPattern>()
                .FirstOrDefaultAsync(x => x.Id == patternId && x.IsDeleted == false);
        }

        /// <summary>
        /// Filters by size and brand only, with no user, category or company filter. Products,
        /// group links and groups are loaded without their deleted rows, and brands and patterns
        /// come from the repository's other getters. A pattern joins once per matching product and
        /// group link; for example, three size-matching products and two group links give six rows,
        /// and Distinct reduces them to one before sorting by name.
        /// </summary>
        public async Task<List<NewTirePattern>> GetNewTirePatternsByIdsAsync(int sizeId, int brandId)
        {
            IToolboxAsyncSqliteConnection connection = await this.VerifyTablesAndGetConnection<NewTireProduct, NewTirePatternGroupPattern, NewTirePatternGroup>();
            var allBrand = await GetNewTireBrandsAsync();
            var allPattern = await GetNewTirePatternsAsync();
            var allProduct = await connection.Table<NewTireProduct>().Where(x => x.IsDeleted == false).ToListAsync();
            var allnewTirePatternGroupPattern = await connection.Table<NewTirePatternGroupPattern>().Where(x => x.IsDeleted == false).ToListAsync();
            var allNewTirePatternGroups = await connection.Table<NewTirePatternGroup>().Where(x => x.IsDeleted == false).ToListAsync();

            var query = (from newTireBrand in allBrand
                         join ap in allPattern
                         on newTireBrand.Id equals ap.NewTireBrandId
                         join rp in allProduct
                         on ap.Id equals rp.PatternId
                         join rpgp in allnewTirePatternGroupPattern
                         on ap.Id equals rpgp.NewTirePatternId
                         join pg in allNewTirePatternGroups
                         on rpgp.NewTirePatternGroupId equals pg.Id
                         where ap.IsUsedByToolbox == true && rp.SizeId == sizeId &&
                         ap.NewTireBrandId == brandId
                         select ap).Distinct().OrderBy(x => x.Name);

            if (query != default)
            {
                return query.ToList();
            }
            return new List<NewTirePattern>();
        }

        /// <summary>
        /// Retread counterpart of the brand query, returning patterns of one brand instead of
        /// brands. The selected columns are aliased so they map onto RetreadPattern. The size
        /// category is checked against the pattern's category and the user's profile, and the
        /// pattern group must belong to a company the user is in.
        /// </summary>
        public async Task<List<RetreadPattern>> GetRetreadPatternsByIdsAsync(int sizeId, int brandId, Guid userId)
        {
            IToolboxAsyncSqliteConnection connection = await VerifyTablesAndGetConnection<RetreadBrand, RetreadPattern, 
                RetreadProduct, RetreadPatternGroupPattern, RetreadPatternGroup>();
            await VerifyTablesAndGetConnection<RetreadPatternCategory, UserProfileSizeCategoryModel, 
                SizeCategory, Company, CompanyUsers>();

            var query = @"SELECT DISTINCT t1.[Id] AS [Id], t1.[IsUsedByPS], t1.[IsUsedByTB], t1.[IsUsedByToolbox], t1.[IsValidationEnabled] AS [IsValidationEnabled], 
                t1.[Name] AS [Name], t1.[RetreadBrandId]
                    FROM [RetreadBrand] AS t0
                    INNER JOIN [RetreadPattern] AS t1
                      ON (t0.[Id] = t1.[RetreadBrandId])
                    INNER JOIN [RetreadProduct] AS t2
                      ON (t1.[Id] = t2.[PatternId])
                    INNER JOIN [RetreadPatternGroupPattern] AS t3
                      ON (t1.[Id] = t3.[RetreadPatternId])
                    INNER JOIN [RetreadPatternGroup] AS t4
                      ON (t3.[RetreadPatternGroupId] = t4.[Id])
                    INNER JOIN [RetreadPatternCategory] AS t5
                      ON (t1.[Id] = t5.[RetreadPatternId])
                    INNER JOIN [UserProfileSizeCategoryModel] AS t6
                      ON (t5.[Category] = t6.[SizeCategory])
                    INNER JOIN [SizeCategory] AS t7
                      ON (t5.[Category] = t7.[Category])
					INNER JOIN Company AS com 
					  ON (t4.Id = com.RetreadPatternGroupId)
					INNER JOIN CompanyUsers AS comUsr 
					  ON (com.Id = comUsr.CompanyId AND comUsr.UserId = ?)
                    WHERE ((((t1.[IsUsedByToolbox] = 1) AND (t2.[SizeId] = ?)) AND (t1.[RetreadBrandId] = ?)) AND (t6.[UserId] = ?) AND t1.[IsDeleted] = 0)";

            // Arguments follow the order of the ? markers: the company-user join, then size, brand
            // and profile user. No sorting is applied, unlike the new-tire pattern lookup.
            var result = await connection.QueryAsync<RetreadPattern>(query, userId, sizeId, brandId, userId);
            if (result != null)
            {
                return result;
            }
            return new List<RetreadPattern>();
        }
    }
}
