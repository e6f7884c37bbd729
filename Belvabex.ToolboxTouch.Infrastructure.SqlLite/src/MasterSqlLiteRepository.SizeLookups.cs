/*
 * Looks up tire sizes and new-tire brands in the local SQLite store, in most queries limited to
 * what one user may see. Each method first calls VerifyTablesAndGetConnection with the entity
 * types it reads and then runs raw SQL or LINQ over the connection it returns. The user-scoped
 * queries keep sizes in the user's profile size categories, and the product lookups also require
 * the product's pattern group to belong to a company the user is linked to through CompanyUsers.
 * Results come back sorted by name, and the product lookups give an empty list when nothing
 * matches.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

#endregion

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class MasterSqlLiteRepository : BaseSqlLiteRepository, Domain.Interfaces.SqlLite.IMasterSqlLiteRepository
    {
        /// <summary>
        /// Returns the sizes that have a new-tire product whose pattern sits in a group linked to
        /// one of the user's companies, where the size is in one of the user's size categories and
        /// the pattern is tagged with one of those categories. The two conditions are separate
        /// subqueries, so they may be met through different categories.
        /// </summary>
        public async Task<IReadOnlyCollection<Size>> GetSizesForNewTireProductsAsync(Guid userId)
        {
            var connection = await VerifyTablesAndGetConnection<Size, NewTireProduct, NewTirePattern, NewTirePatternGroupPattern, NewTirePatternGroup>();
            // This second call only makes sure the remaining joined tables exist. Its connection
            // is discarded, and the query runs on the one from the first call.
            await VerifyTablesAndGetConnection<SizeCategory, UserProfileSizeCategoryModel, NewTirePatternCategory, Company, CompanyUsers>();

            // The same text value fills all three ? placeholders, in order: the CompanyUsers join,
            // the size-category subquery t5 and the pattern-category subquery t6.
            var userIdText = userId.ToString();

            // DISTINCT collapses the repeats that the joins produce, since one size reached
            // through several products, groups or categories would otherwise appear once per path.
            var rawQuery = @"SELECT Distinct t0.[Category], t0.[Id], t0.[Name]
                FROM [Size] AS t0
                INNER JOIN [NewTireProduct] AS t1
                    ON (t0.[Id] = t1.[SizeId])
                INNER JOIN [NewTirePattern] AS t2
                    ON (t1.[PatternId] = t2.[Id])
                INNER JOIN [NewTirePatternGroupPattern] AS t3
                    ON (t1.[PatternId] = t3.[NewTirePatternId])
                INNER JOIN [NewTirePatternGroup] AS t4
                    ON (t3.[NewTirePatternGroupId] = t4.[Id])
				INNER JOIN Company AS com
				    ON (t4.Id = com.NewTirePatternGroupId)
				INNER JOIN CompanyUsers AS comUsr 
					ON (com.Id = comUsr.CompanyId AND comUsr.UserId = ?)
                INNER JOIN (
                  SELECT DISTINCT t7.[Category], t7.[SizeId]
                  FROM [SizeCategory] AS t7
                  INNER JOIN [UserProfileSizeCategoryModel] AS t8
                    ON (t7.[Category] = t8.[SizeCategory])
                  WHERE (t8.[UserId] = ?)
                  ) AS t5
                  ON (t1.[SizeId] = t5.[SizeId])
                INNER JOIN (
                  SELECT DISTINCT t9.[Category], t9.[NewTirePatternId]
                  FROM [NewTirePatternCategory] AS t9
                  INNER JOIN [UserProfileSizeCategoryModel] AS t10
                    ON (t9.[Category] = t10.[SizeCategory])
                  WHERE (t10.[UserId] = ?)
                  ) AS t6
                ON (t1.[PatternId] = t6.[NewTirePatternId])";

            var queryResult = await connection.QueryAsync<Size>(rawQuery, userIdText, userIdText, userIdText);

            // A null or empty result becomes a new empty list, so callers never receive null.
            if (queryResult is null || queryResult?.Count() <= 0)
            {
                return new List<Size>();
            }

            // The SQL has no ORDER BY, so the rows are sorted by name in memory here.
            return queryResult.OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Works like the new-tire version, with the retread product, pattern, pattern-group and
        /// pattern-category tables, and Company.RetreadPatternGroupId as the company link.
        /// </summary>
        public async Task<IReadOnlyCollection<Size>> GetSizesForRetreadProductsAsync(Guid userId)
        {
            var connection = await VerifyTablesAndGetConnection<Size, RetreadProduct, RetreadPattern, RetreadPatternGroupPattern, RetreadPatternGroup>();
            await VerifyTablesAndGetConnection<SizeCategory, UserProfileSizeCategoryModel, RetreadPatternCategory, Company, CompanyUsers>();

            var userIdText = userId.ToString();

            var rawQuery = @"SELECT DISTINCT t0.[Category], t0.[Id], t0.[Name]
                FROM [Size] AS t0
                INNER JOIN [RetreadProduct] AS t1
                  ON (t0.[Id] = t1.[SizeId])
                INNER JOIN [RetreadPattern] AS t2
                  ON (t1.[PatternId] = t2.[Id])
                INNER JOIN [RetreadPatternGroupPattern] AS t3
                  ON (t1.[PatternId] = t3.[RetreadPatternId])
                INNER JOIN [RetreadPatternGroup] AS t4
                  ON (t3.[RetreadPatternGroupId] = t4.[Id])
				INNER JOIN Company AS com 
				  ON (t4.Id = com.RetreadPatternGroupId)
				INNER JOIN CompanyUsers AS comUsr 
				  ON (com.Id = comUsr.CompanyId AND comUsr.UserId = ?)
                INNER JOIN (
                  SELECT DISTINCT t7.[Category], t7.[SizeId]
                  FROM [SizeCategory] AS t7
                  INNER JOIN [UserProfileSizeCategoryModel] AS t8
                    ON (t7.[Category] = t8.[SizeCategory])
                  WHERE (t8.[UserId] = ?)
                  ) AS t5
                  ON (t1.[SizeId] = t5.[SizeId])
                INNER JOIN (
                  SELECT DISTINCT t9.[Category], t9.[RetreadPatternId]
                  FROM [RetreadPatternCategory] AS t9
                  INNER JOIN [UserProfileSizeCategoryModel] AS t10
                    ON (t9.[Category] = t10.[SizeCategory])
                  WHERE (t10.[UserId] = ?)
                  ) AS t6
                  ON (t1.[PatternId] = t6.[RetreadPatternId])";

            var queryResult = await connection.QueryAsync<Size>(rawQuery, userIdText, userIdText, userIdText);

            if (queryResult is null || queryResult?.Count() <= 0) return new List<Size>();

            return queryResult.OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Returns the active, non-deleted sizes in the user's active size categories, with no
        /// product or company condition. The SQL itself sorts by name, and the query result is
        /// returned without an empty-list check.
        /// </summary>
        public async Task<IEnumerable<Size>> GetSizesByUserID(Guid userID)
        {
            var tables = await VerifyTablesAndGetConnection<Size, SizeCategory, UserProfileSizeCategoryModel>();

            string query = @"select distinct s.Id, s.Name
                    from Size s 
                    inner join SizeCategory sc on s.Id = sc.SizeId
                    inner join UserProfileSizeCategoryModel ups on sc.Category = ups.SizeCategory
                    where ups.UserId = ? and sc.IsActive = 1
                    and s.IsActive = 1
                    and s.IsDeleted = 0
                    order by s.Name";

            var response = await tables.QueryAsync<Size>(query, userID.ToString());

            return response;
        }

        /// <summary>
        /// This overload has no user filter. It returns every size that has a retread product whose
        /// pattern has IsUsedByToolbox set.
        /// </summary>
        public async Task<IReadOnlyCollection<Size>> GetSizesForRetreadProductsAsync()
        {
            var sizes = await VerifyTablesAndGetConnection<Size, RetreadProduct, RetreadPattern>();

            // GROUP BY Size.Name keeps one row per name, so two Size rows both named the same come
            // back as a single row, and SQLite takes that row's other columns from one of them.
            var rawQuery = $"select Size.* from Size, retreadproduct prod, retreadpattern pat" +
                                        " where pat.IsUsedByToolbox = 1" +
                                        " and pat.Id = prod.PatternId" +
                                        " and Size.Id = prod.SizeId" +
                                        " group by Size.Name" +
                                        " order by Size.Name";

            var response = await sizes.QueryAsync<Size>(rawQuery);

            // An empty result is replaced by a fresh empty list.
            if (response.Count() > 0)
            {
                return response.ToList();
            }

            return new List<Size>();
        }

        /// <summary>
        /// Finds the brands that have a new-tire product of the given size whose pattern is used by
        /// the toolbox. It loads all brands and patterns through the repository's other getters,
        /// and all non-deleted product, group-pattern and group rows, then joins them in memory.
        /// </summary>
        public async Task<List<NewTireBrand>> GetNewTireBrandsBySizeAsync(int sizeId)
        {
            var connection = await VerifyTablesAndGetConnection<NewTireProduct, NewTirePatternGroupPattern, NewTirePatternGroup>();

            var allBrand = await GetNewTireBrandsAsync();
            var allPattern = await GetNewTirePatternsAsync();

            var allProduct = await connection.Table<NewTireProduct>().Where(x => x.IsDeleted == false).ToListAsync();
            var allnewTirePatternGroupPattern = await connection.Table<NewTirePatternGroupPattern>().Where(x => x.IsDeleted == false).ToListAsync();
            var allNewTirePatternGroup = await connection.Table<NewTirePatternGroup>().Where(x => x.IsDeleted == false).ToListAsync();

            // The joins chain brand to pattern by NewTireBrandId, pattern to product by PatternId,
            // product to group link, and link to group. A product whose pattern is in no
            // non-deleted group therefore drops out. In the nested anonymous objects, a.a.a.rp is
            // the product and a.a.a.a.ap is the pattern.
            var queryResult = allBrand.Join(allPattern, newTireBrand => newTireBrand.Id, ap => ap.NewTireBrandId, (newTireBrand, ap) => new { newTireBrand, ap })
                .Join(allProduct, a => a.ap.Id, rp => rp.PatternId, (a, rp) => new { a, rp })
                .Join(allnewTirePatternGroupPattern, a => a.rp.PatternId, rpgp => rpgp.NewTirePatternId, (a, rpgp) => new { a, rpgp })
                .Join(allNewTirePatternGroup, a => a.rpgp.NewTirePatternGroupId, pg => pg.Id, (a, pg) => new { a, pg })
                .Where(a => a.a.a.rp.SizeId == sizeId && a.a.a.a.ap.IsUsedByToolbox)
                .Select(a => a.a.a.a.newTireBrand)
                .Distinct();

            // The brands that pass the filter are returned sorted by name.
            if (queryResult != null)
                return queryResult.OrderBy(x => x.Name).ToList();

            return new List<NewTireBrand>();
        }
    }
}
