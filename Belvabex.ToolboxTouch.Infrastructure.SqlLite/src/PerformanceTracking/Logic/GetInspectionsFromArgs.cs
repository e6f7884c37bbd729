/*
 * Turns each save argument into a PerformanceTrackingInspection. It reuses the stored row that
 * matches the argument's untracked inspection detail id and odometer reading id, or it builds a
 * new unsaved one. Lookups for all arguments run concurrently, and the resulting objects are
 * changed only in memory, so the caller must persist them.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.PerformanceTracking.Logic
{
	public class GetInspectionsFromArgs
	{
		private readonly IEnumerable<PerformanceTrackingInspectionSaveArgs> args;
		private readonly IToolboxAsyncSqliteConnection connection;

		public GetInspectionsFromArgs(IEnumerable<PerformanceTrackingInspectionSaveArgs> args, IToolboxAsyncSqliteConnection connection)
		{
			this.args = args;
			this.connection = connection;
		}

		public async Task<List<PerformanceTrackingInspection>> GetInspections()
		{
			var insptasks = args
				.Select(a => GetNewOrExistingInspection(a, connection));

			// WhenAll returns results in argument order, so the list lines up index for index with
			// args.
			var inspections = await Task.WhenAll(insptasks);
			return inspections.ToList();
		}

		private async Task<PerformanceTrackingInspection> GetNewOrExistingInspection(PerformanceTrackingInspectionSaveArgs arg, IToolboxAsyncSqliteConnection connection)
		{
			var inspection = await connection
				.Table<PerformanceTrackingInspection>()
				.FirstOrDefaultAsync(x => x.UntrackedVehicleInspectionDetailId == arg.UntrackedInspectionDetailId
					&& x.PerformanceTrackingOdometerReadingId == arg.PerformanceTrackingOdometerReadingId);

			if (inspection != null)
			{
				// Only a stored row with a positive Id takes the delete flag. A newly built
				// inspection does not take ShouldDelete at all.
				if (inspection.Id > 0)
				{
					inspection.IsDeleted = arg.ShouldDelete;
				}

				if (inspection.PerformanceTrackingTireId != arg.PerformanceTrackingTireId)
				{
					inspection.PerformanceTrackingTireId = arg.PerformanceTrackingTireId;
				}
			}

			return inspection ?? new PerformanceTrackingInspection
			{
				PerformanceTrackingOdometerReadingId = arg.PerformanceTrackingOdometerReadingId,
				PerformanceTrackingTireId = arg.PerformanceTrackingTireId,
				UntrackedVehicleInspectionDetailId = arg.UntrackedInspectionDetailId
			};
		}
	}
}
