/*
 * Finds a vehicle's newest non-deleted odometer reading by OdometerDate and returns null when none
 * exists.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.PerformanceTracking.Logic
{
	public class GetMostRecentPerformanceTrackingOdometerReadingQuery
	{
		private readonly IToolboxAsyncSqliteConnection connection;

		public GetMostRecentPerformanceTrackingOdometerReadingQuery(IToolboxAsyncSqliteConnection connection)
		{
			this.connection = connection;
		}

		public async Task<PerformanceTrackingOdometerReading> ForVehicleId(int vehicleId)
		{
			return await connection.Table<PerformanceTrackingOdometerReading>()
				.Where(x => x.IndividualVehicleId == vehicleId && !x.IsDeleted)
				.OrderByDescending(x => x.OdometerDate)
				.FirstOrDefaultAsync();
		}

		/// <summary>
		/// Unlike ForVehicleId, this skips readings where both OdometerByHours and Odometer are
		/// null. If the newer reading has neither and an older one has Odometer 1200, ForVehicleId
		/// returns the newer reading and this method returns the older one.
		/// </summary>
		public async Task<PerformanceTrackingOdometerReading> ForVehicleIdWithValidReading(int vehicleId)
		{
			return await connection.Table<PerformanceTrackingOdometerReading>()
				.Where(x => x.IndividualVehicleId == vehicleId
					&& !x.IsDeleted
					&& (x.OdometerByHours != null || x.Odometer != null))
				.OrderByDescending(x => x.OdometerDate)
				.FirstOrDefaultAsync();
		}
	}
}
