/*
 * Reports whether FleetNewTire records need syncing by passing that type to the inherited
 * ByIdAndIsUpdated check and returning its task as is, without awaiting it here.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Evaluator;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetRepository.SyncEvaluators
{
	public class FleetNewTireSyncEvaluator : BaseSyncEvaluator, IRequireSyncCheck
	{
		public FleetNewTireSyncEvaluator(IToolboxAsyncSqliteConnection connection) : base(connection)
		{
		}

		public Task<bool> RequiresSync()
		{
			return ByIdAndIsUpdated<FleetNewTire>();
		}
	}
}
