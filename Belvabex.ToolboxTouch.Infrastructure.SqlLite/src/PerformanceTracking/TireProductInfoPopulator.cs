/*
 * Builds the product info for a performance tracking tire by loading its fleet retread or fleet
 * new tire row and copying the size, brand and pattern names from the linked product onto that
 * row. The lookups run one after another, each using an id from the row before it. The names are
 * set only on the returned object and are not written back. Every helper awaits CreateTableAsync
 * for its entity before reading it.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces.Tires;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.PerformanceTracking
{
	public class TireProductInfoPopulator
	{
		private readonly IToolboxAsyncSqliteConnection connection;

		public TireProductInfoPopulator(IToolboxAsyncSqliteConnection connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// IsRetread picks the path. A null FleetRetreadId or FleetNewTireId becomes 0 through
		/// GetValueOrDefault and is looked up as id 0.
		/// </summary>
		public async Task<ITireProductInfo> GetTireProductInfo(PerformanceTrackingTire tire)
		{
			if (tire.IsRetread)
			{
				return await GetFleetRetreadByIdAndInflatedTireProductInfoAsync(tire.FleetRetreadId.GetValueOrDefault());
			}

			return await GetFleetNewTireAndInflatedTireProductInfoAsync(tire.FleetNewTireId.GetValueOrDefault());
		}

		private async Task<FleetRetread> GetFleetRetreadByIdAndInflatedTireProductInfoAsync(int fleetRetreadId)
		{
			var retread = await GetFleetRetreadByIdAsync(fleetRetreadId);
			// If no retread row matches, there is no product info to return.
			if (retread == null) return null;
			var product = await GetRetreadProductByIdAsync(retread.RetreadProductId);

			// With no product row, the retread comes back with its Size, BrandName and PatternName
			// as loaded. Likewise, a missing size, brand or pattern leaves only that one field
			// unchanged.
			if (product != null)
			{
				// Size rows come from the same Size table that the new tire path uses.
				var size = await GetSizeAsync(product.SizeId);
				if (size != null)
				{
					retread.Size = size.Name;
				}

				var brand = await GetRetreadBrandAsync(product.BrandId);
				if (brand != null)
				{
					retread.BrandName = brand.Name;
				}

				var pattern = await GetRetreadPatternAsync(product.PatternId);
				if (pattern != null)
				{
					retread.PatternName = pattern.Name;
				}
			}

			return retread;
		}

		private async Task<FleetRetread> GetFleetRetreadByIdAsync(int fleetRetreadId)
		{
			await connection.CreateTableAsync<FleetRetread>();
			return await connection.Table<FleetRetread>().FirstOrDefaultAsync(x => x.Id == fleetRetreadId);
		}

		private async Task<RetreadProduct> GetRetreadProductByIdAsync(int retreadProductId)
		{
			await connection.CreateTableAsync<RetreadProduct>();
			return await connection.Table<RetreadProduct>().FirstOrDefaultAsync(x => x.Id == retreadProductId);
		}

		private async Task<RetreadBrand> GetRetreadBrandAsync(int brandId)
		{
			await connection.CreateTableAsync<RetreadBrand>();
			return await connection.Table<RetreadBrand>().FirstOrDefaultAsync(x => x.Id == brandId);
		}

		/// <summary>
		/// Unlike the brand and size lookups, this one filters out deleted patterns, so a deleted
		/// pattern leaves PatternName as loaded.
		/// </summary>
		private async Task<RetreadPattern> GetRetreadPatternAsync(int patternId)
		{
			await connection.CreateTableAsync<RetreadPattern>();
			return await connection.Table<RetreadPattern>().FirstOrDefaultAsync(x => x.Id == patternId && x.IsDeleted == false);
		}

		private async Task<FleetNewTire> GetFleetNewTireAndInflatedTireProductInfoAsync(int fleetNewTireId)
		{
			var newTire = await GetFleetNewTireByIdAsync(fleetNewTireId);
			// A missing new tire row leaves newTire null, so no product info is returned.
			if (newTire == null) return null;
			var product = await GetNewTireProductAsync(newTire.NewTireProductId);

			if (product != null)
			{
				var size = await GetSizeAsync(product.SizeId);
				if (size != null)
				{
					newTire.Size = size.Name;
				}

				var brand = await GetNewTireBrandAsync(product.BrandId);
				if (brand != null)
				{
					newTire.BrandName = brand.Name;
				}

				// GetNewTirePatternAsync never returns null, so this branch always runs, and a
				// missing pattern sets PatternName to the Name of a freshly constructed
				// NewTirePattern.
				var pattern = await GetNewTirePatternAsync(product.PatternId);
				if (pattern != null)
				{
					newTire.PatternName = pattern.Name;
				}
			}

			return newTire;
		}

		/// <summary>
		/// Uses Where followed by FirstOrDefaultAsync instead of the predicate overload that the
		/// other helpers use, and still matches on Id.
		/// </summary>
		private async Task<FleetNewTire> GetFleetNewTireByIdAsync(int fleetNewTireId)
		{
			await connection.CreateTableAsync<FleetNewTire>();
			return await connection.Table<FleetNewTire>().Where(x => x.Id == fleetNewTireId).FirstOrDefaultAsync();
		}

		private async Task<NewTireProduct> GetNewTireProductAsync(int newTireProductId)
		{
			await connection.CreateTableAsync<NewTireProduct>();
			return await connection.Table<NewTireProduct>().FirstOrDefaultAsync(x => x.Id == newTireProductId);
		}

		private async Task<Size> GetSizeAsync(int sizeId)
		{
			await connection.CreateTableAsync<Size>();
			return await connection.Table<Size>().FirstOrDefaultAsync(x => x.Id == sizeId);
		}

		/// <summary>
		/// Falls back to an empty NewTirePattern when no row has this id, whereas the other helpers
		/// return null.
		/// </summary>
		private async Task<NewTirePattern> GetNewTirePatternAsync(int patternId)
		{
			await connection.CreateTableAsync<NewTirePattern>();
			var results = await connection.Table<NewTirePattern>().FirstOrDefaultAsync(x => x.Id == patternId);
			if (results != null)
			{
				return results;
			}

			return new NewTirePattern();
		}

		private async Task<NewTireBrand> GetNewTireBrandAsync(int brandId)
		{
			await connection.CreateTableAsync<NewTireBrand>();
			return await connection.Table<NewTireBrand>().FirstOrDefaultAsync(x => x.Id == brandId);
		}
	}
}
