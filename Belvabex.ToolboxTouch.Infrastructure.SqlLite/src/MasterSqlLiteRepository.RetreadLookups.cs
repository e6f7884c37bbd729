/*
 * Reads retread, new tire, maker and odometer lookup data from the local SQLite store for the
 * master repository. Each method first gets a connection from the base class's
 * VerifyTableAndGetConnection, or its multi-table variant, for the entity types it reads. It then
 * queries Table<T>() and materializes the result with ToListAsync or FirstOrDefaultAsync. Some
 * methods drop rows flagged IsDeleted and others return every row, and sort order differs between
 * them. The pattern lookups by size and brand reuse GetRetreadBrandsAsync and
 * GetRetreadPatternsAsync and filter in memory.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class MasterSqlLiteRepository : BaseSqlLiteRepository, IMasterSqlLiteRepository
    {
        /// <summary>
        /// Returns every new tire product, including rows flagged deleted, sorted by Id; an empty
        /// list is returned in place of a null query result.
        /// </summary>
        public async Task<List<NewTireProduct>> GetAllNewTireProduct()
        {
            var connection = await VerifyTableAndGetConnection<NewTireProduct>();

            var newTireProducts = await connection.Table<NewTireProduct>().ToListAsync();
            if (newTireProducts != null)
                return newTireProducts.OrderBy(x => x.Id).ToList();

            return new List<NewTireProduct>();
        }

        /// <summary>
        /// Returns only brands whose IsDeleted is false, in the order the store yields them.
        /// </summary>
        public async Task<IReadOnlyCollection<RetreadBrand>> GetRetreadBrandsAsync()
        {
            var connection = await VerifyTableAndGetConnection<RetreadBrand>();

            return await connection.Table<RetreadBrand>().Where(x => x.IsDeleted == false).ToListAsync();
        }

        /// <summary>
        /// Yields null when no product has the id; deleted products are not excluded.
        /// </summary>
        public async Task<RetreadProduct> GetRetreadProductByIdAsync(int retreadProductId)
        {
            var connection = await VerifyTableAndGetConnection<RetreadProduct>();

            return await connection
             .Table<RetreadProduct>()
             .FirstOrDefaultAsync(x => x.Id == retreadProductId);            
        }    

        /// <summary>
        /// Returns all products, deleted ones included, unsorted.
        /// </summary>
        public async Task<List<RetreadProduct>> GetAllRetreadProductAsync()
        {
            var connection = await VerifyTableAndGetConnection<RetreadProduct>();

            return await connection.Table<RetreadProduct>().ToListAsync();                       
        }

        /// <summary>
        /// Finds the product for one size, brand and pattern combination; if several rows match,
        /// only the first returned is used, and null when none match.
        /// </summary>
        public async Task<RetreadProduct> GetRetreadProductByIdsAsync(int sizeId, int brandId, int patternId)
        {
            var connection = await VerifyTableAndGetConnection<RetreadProduct>();

            return await connection
             .Table<RetreadProduct>()
             .FirstOrDefaultAsync(x => x.SizeId == sizeId && x.BrandId == brandId && x.PatternId == patternId);
        }           

        /// <summary>
        /// Returns the patterns of a brand that have a non-deleted product in the given size, are
        /// marked IsUsedByToolbox and are linked to at least one non-deleted pattern group; all
        /// five tables are loaded whole and joined in memory.
        /// </summary>
        public async Task<IReadOnlyCollection<RetreadPattern>> GetRetreadPatternAsync(int sizeId, int brandId)
        {
            var connection = await VerifyTablesAndGetConnection<RetreadProduct, RetreadPatternGroupPattern, RetreadPatternGroup>();

            var allBrand = await GetRetreadBrandsAsync();
            var allPattern = await GetRetreadPatternsAsync();
            var allProduct = await connection.Table<RetreadProduct>().Where(x => x.IsDeleted == false).ToListAsync();
            var allretreadPatternGroupPattern = await connection.Table<RetreadPatternGroupPattern>().Where(x => x.IsDeleted == false).ToListAsync();
            var allretreadPatternGroup = await connection.Table<RetreadPatternGroup>().Where(x => x.IsDeleted == false).ToListAsync();

            // The chain links brand to pattern by RetreadBrandId, pattern to product by PatternId,
            // pattern to group link by RetreadPatternId, and link to group by Id; in the nested
            // anonymous result a.a.a.a.ap is the pattern and a.a.a.rp the product. A pattern with
            // two matching products or two groups yields several rows carrying the same instance
            // from allPattern, which Distinct collapses. Example: pattern 7 of brand 3 sold in
            // sizes 10 and 12, in one group; sizeId 10 and brandId 3 keep only the size-10 row,
            // giving pattern 7 once.
            var brandWithProducts = allBrand.Join(allPattern, retreadbrand => retreadbrand.Id, ap => ap.RetreadBrandId, (retreadbrand, ap) => new { retreadbrand, ap })
                                            .Join(allProduct, a => a.ap.Id, rp => rp.PatternId, (a, rp) => new { a, rp })
                                            .Join(allretreadPatternGroupPattern, a => a.a.ap.Id, rpgp => rpgp.RetreadPatternId, (a, rpgp) => new { a, rpgp })
                                            .Join(allretreadPatternGroup, a => a.rpgp.RetreadPatternGroupId, pg => pg.Id, (a, pg) => new { a, pg })
                                            .Where(a => a.a.a.a.ap.IsUsedByToolbox == true && a.a.a.rp.SizeId == sizeId && a.a.a.a.ap.RetreadBrandId == brandId).Select(a => a.a.a.a.ap).Distinct().OrderBy(x => x.Name);

            if (brandWithProducts != null)
                return brandWithProducts.ToList();

            return new List<RetreadPattern>();
        }        

        /// <summary>
        /// Returns all patterns, deleted ones included, sorted by Name.
        /// </summary>
        public async Task<List<RetreadPattern>> GetAllRetreadPatternAsync()
        {
            var connection = await VerifyTableAndGetConnection<RetreadPattern>();

            var allRetreadPattern = await connection.Table<RetreadPattern>().ToListAsync();

            if (allRetreadPattern != null)
                return allRetreadPattern.OrderBy(x => x.Name).ToList();

            return new List<RetreadPattern>();            
        }

        /// <summary>
        /// Returns non-deleted patterns sorted by Id; serves as the pattern source for the size and
        /// brand lookups.
        /// </summary>
        public async Task<IReadOnlyCollection<RetreadPattern>> GetRetreadPatternsAsync()
        {
            var connection = await VerifyTableAndGetConnection<RetreadPattern>();

            var allRetreadPattern = await connection.Table<RetreadPattern>().Where(x=> x.IsDeleted == false).ToListAsync();

            if (allRetreadPattern != null)
                return allRetreadPattern.OrderBy(x => x.Id).ToList();

            return new List<RetreadPattern>();
        }

        /// <summary>
        /// Unlike GetRetreadPatternAsync, this skips the group and IsUsedByToolbox checks and does
        /// not exclude deleted products, though deleted patterns are already filtered out.
        /// </summary>
        public async Task<List<RetreadPattern>> GetRetreadPatternsByIdsAsync(int sizeId, int brandId)
        {
            var allPattern = await GetRetreadPatternsAsync();

            var connection = await VerifyTableAndGetConnection<RetreadProduct>();

            var itemsByCategoryIds = await connection.Table<RetreadProduct>().Where(x => x.SizeId == sizeId && x.BrandId == brandId).ToListAsync();
            
            // Pattern ids may repeat; filtering walks the pattern list, so each pattern appears
            // once. Example: product pattern ids 4, 4, 9 give patterns 4 and 9, sorted by name.
            var productPatternId = itemsByCategoryIds.Select(x => x.PatternId).ToList();

            var retreadPatterns = allPattern.Where(s => productPatternId.Contains(s.Id)).OrderBy(x => x.Name).ToList();

            if (retreadPatterns != null)
                return retreadPatterns;

            return new List<RetreadPattern>();
        }

        /// <summary>
        /// Returns patterns whose RetreadBrandId equals brandId, deleted ones included, in store
        /// order.
        /// </summary>
        public async Task<List<RetreadPattern>> GetRetreadPatternsByBrandIdAsync(int brandId)
        {
            await GetRetreadPatternsAsync();

            var connection = await VerifyTableAndGetConnection<RetreadPattern>();

            return await connection.Table<RetreadPattern>().Where(x => x.RetreadBrandId == brandId).ToListAsync();
        }

        /// <summary>
        /// Returns all makers sorted by Name, or an empty list for a null result.
        /// </summary>
        public async Task<IReadOnlyCollection<Maker>> GetMakersAsync()
        {
            var connection = await VerifyTableAndGetConnection<Maker>();

            var makers = await connection.Table<Maker>().ToListAsync();
            if (makers != null)
                return makers.OrderBy(x => x.Name).ToList();

            return new List<Maker>();
        }

        /// <summary>
        /// Yields null when no reading has the id.
        /// </summary>
        public async Task<OdometerReading> GetOdometerReadingByIdAsync(int odometerReadingId)
        {
            var connection = await VerifyTableAndGetConnection<OdometerReading>();

            return await connection
             .Table<OdometerReading>()
             .FirstOrDefaultAsync(x => x.Id == odometerReadingId);
        }

        /// <summary>
        /// Returns only non-deleted readings of the given vehicle, unsorted.
        /// </summary>
        public async Task<List<OdometerReading>> GetOdometerReadingByIndividualVehicleIdAsync(int individualVehicleId)
        {
            var connection = await VerifyTableAndGetConnection<OdometerReading>();

            return await connection
             .Table<OdometerReading>()
             .Where(x => x.IndividualVehicleId == individualVehicleId && x.IsDeleted == false).ToListAsync();
        }
    }
}
