/*
 * Decides whether fleet data needs syncing by asking eight evaluators, all built over the one
 * shared connection, and returning true when at least one says yes. Every check is started before
 * any is awaited, so the checks run concurrently, and a fault in any of them is thrown from the
 * await.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetRepository.SyncEvaluators;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetRepository
{
	public class FleetSqliteRepositorySyncRequiredEvaluator
	{
		private readonly IToolboxAsyncSqliteConnection connection;

		public FleetSqliteRepositorySyncRequiredEvaluator(IToolboxAsyncSqliteConnection connection)
		{
			this.connection = connection;
		}

		public async Task<bool> RequiresSync()
		{
			var syncEvaluators = new List<IRequireSyncCheck>
			{
				new FleetSyncEvaluator(connection),
				new FleetNewTireSyncEvaluator(connection),
				new FleetRetreadSyncEvaluator(connection),
				new FleetVisitSyncEvaluator(connection),
				new FleetSavingsProjectorSyncEvaluator(connection),
				new NewTireProductpendingSyncEvaluator(connection),
				new RetreadProductPendingSyncEvaluator(connection),
				new FleetVehicleTypeSyncEvaluator(connection),
			};

			// Select starts every RequiresSync call, and WhenAll waits for all of them even when
			// an early one has already returned true.
			var evaluated = await Task.WhenAll(syncEvaluators.Select(s => s.RequiresSync()));
			return evaluated.Any(r => r);
		}
	}
}
