/*
 * Looks up the non-deleted VehicleLayout rows named by each fleet layout's VehicleLayoutId and
 * stores the matching row on the fleet layout object itself.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetVehiceLayouts
{
	public class VehicleLayoutPopulator
	{
		private readonly IToolboxAsyncSqliteConnection connection;

		public VehicleLayoutPopulator(IToolboxAsyncSqliteConnection connection)
		{
			this.connection = connection;
		}

		public async Task<List<FleetVehicleLayout>> Populate(IEnumerable<FleetVehicleLayout> fleetVehicleLayouts)
		{
			await connection.CreateTableAsync<VehicleLayout>();

			var ids = fleetVehicleLayouts.Select(x => x.VehicleLayoutId).Distinct();

			var layouts = await connection.Table<VehicleLayout>()
				.Where(t => t.IsDeleted == false)
				.Where(t => ids.Contains(t.Id))
				.ToListAsync();

			// Join is an inner join, so a fleet layout whose row is missing or deleted is left out
			// of the result. For ids 1 and 2 with row 2 deleted, only the id 1 entry comes back,
			// and the output order follows the loaded rows.
			var joined = layouts
				.Join(fleetVehicleLayouts,
					vl => vl.Id,
					fvl => fvl.VehicleLayoutId
					, (vl, fvl) =>
					{
						fvl.VehicleLayout = vl;
						return fvl;
					});

			return joined.ToList();
		}
	}
}
