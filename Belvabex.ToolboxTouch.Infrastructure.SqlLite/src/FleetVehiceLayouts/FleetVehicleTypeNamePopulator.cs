using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetVehiceLayouts
{
	public class FleetVehicleTypeNamePopulator
	{
		private readonly IToolboxAsyncSqliteConnection connection;

		public FleetVehicleTypeNamePopulator(IToolboxAsyncSqliteConnection connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// Fills the type and structure names of each fleet vehicle type (not stored in its table) from the
		/// vehicle type / layout mapping of the master download, the way FleetVehicleDetailsPage names them:
		/// VehicleType and Chassis of the row with the same VehicleTypeNewId and VehicleLayoutId. A type
		/// without such a row keeps empty names.
		/// </summary>
		public async Task<List<FleetVehicleType>> Populate(List<FleetVehicleType> fleetVehicleTypes)
		{
			await connection.CreateTableAsync<ViewVehicleTypeNewVehicleLayoutMapping>();

			var mappings = await connection.Table<ViewVehicleTypeNewVehicleLayoutMapping>().ToListAsync();

			foreach (var fleetVehicleType in fleetVehicleTypes)
			{
				var mapping = mappings.FirstOrDefault(x => x.VehicleTypeNewId == fleetVehicleType.VehicleTypeNewId && x.VehicleLayoutId == fleetVehicleType.VehicleLayoutId);
				if (mapping != null)
				{
					fleetVehicleType.VehicleTypeName = mapping.VehicleType;
					fleetVehicleType.VehicleStructureName = mapping.Chassis;
				}
			}

			return fleetVehicleTypes;
		}
	}
}
