/*
 * Attaches axle rows to fleet vehicle layouts whose VehicleLayout is already set, such as the
 * output of VehicleLayoutPopulator. It returns the same objects after changing them in place.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetVehiceLayouts
{
	public class VehicleLayoutAxleDetailsPopulator
	{
		private readonly IToolboxAsyncSqliteConnection connection;

		public VehicleLayoutAxleDetailsPopulator(IToolboxAsyncSqliteConnection connection)
		{
			this.connection = connection;
		}

		public async Task<List<FleetVehicleLayout>> Populate(IEnumerable<FleetVehicleLayout> fleetVehicleLayouts)
		{
			await connection.CreateTableAsync<VehicleLayoutAxle>();

			var layoutIds = fleetVehicleLayouts
				.Select(f => f.VehicleLayout.Id)
				.Distinct();

			var axleDetails = await connection.Table<VehicleLayoutAxle>()
				.Where(vla => vla.IsDeleted == false)
				.Where(vla => layoutIds.Contains(vla.VehicleLayoutId)).ToListAsync();

			// GroupJoin keeps every input layout, and a layout with no matching axles gets an
			// empty list instead of being dropped. Each input element gets its own list, so two
			// inputs with layout id 3 each hold a separate list of layout 3's axles.
			var joined = fleetVehicleLayouts.GroupJoin(axleDetails,
				v => v.VehicleLayout.Id,
				vla => vla.VehicleLayoutId,
				(v, vla) =>
				{
					v.VehicleLayout.AxleDetails = vla.ToList();
					return v;
				});

			return joined.ToList();
		}
	}
}
