using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Evaluator;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetRepository.SyncEvaluators
{
	/// <summary>
	/// Reports whether fleet visit rows need a sync: new (negative Id) or flagged updated, the same rows
	/// GetUpdatedFleetVisitRecords uploads.
	/// </summary>
	public class FleetVisitSyncEvaluator : BaseSyncEvaluator, IRequireSyncCheck
	{
		public FleetVisitSyncEvaluator(IToolboxAsyncSqliteConnection connection) : base(connection)
		{
		}

		public Task<bool> RequiresSync()
		{
			return ByIdAndIsUpdated<FleetVisit>();
		}
	}
}
