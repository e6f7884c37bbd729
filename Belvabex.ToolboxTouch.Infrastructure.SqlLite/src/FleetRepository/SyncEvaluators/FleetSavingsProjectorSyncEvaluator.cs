/*
 * Reports whether FleetSavingProjector records need syncing through the inherited ByIsUpdated
 * check rather than the ById variant that new tires and retreads use. The result is awaited and
 * passed through unchanged.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Evaluator;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetRepository.SyncEvaluators
{
	public class FleetSavingsProjectorSyncEvaluator : BaseSyncEvaluator, IRequireSyncCheck
	{
		public FleetSavingsProjectorSyncEvaluator(IToolboxAsyncSqliteConnection connection) : base(connection)
		{
		}

		public async Task<bool> RequiresSync()
		{
			return await ByIsUpdated<FleetSavingProjector>();
		}
	}
}
