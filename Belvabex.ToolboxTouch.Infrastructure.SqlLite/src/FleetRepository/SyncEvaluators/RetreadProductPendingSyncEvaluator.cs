using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Evaluator;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetRepository.SyncEvaluators
{
	/// <summary>
	/// Reports whether pending retread products need a sync: only rows created locally (negative Id)
	/// are uploaded, as in GetUpdatedRetreadProductPending.
	/// </summary>
	public class RetreadProductPendingSyncEvaluator : BaseSyncEvaluator, IRequireSyncCheck
	{
		public RetreadProductPendingSyncEvaluator(IToolboxAsyncSqliteConnection connection) : base(connection)
		{
		}

		public Task<bool> RequiresSync()
		{
			return ById<RetreadProductPending>();
		}
	}
}
