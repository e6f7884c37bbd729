/*
 * Reports whether FleetRetread records need syncing by passing that type to the inherited
 * ByIdAndIsUpdated check and handing its task straight back without awaiting it.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Evaluator;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetRepository.SyncEvaluators
{
	public class FleetRetreadSyncEvaluator : BaseSyncEvaluator, IRequireSyncCheck
	{
		public FleetRetreadSyncEvaluator(IToolboxAsyncSqliteConnection connection) : base(connection)
		{
		}

		public Task<bool> RequiresSync()
		{
			return ByIdAndIsUpdated<FleetRetread>();
		}
	}
}
