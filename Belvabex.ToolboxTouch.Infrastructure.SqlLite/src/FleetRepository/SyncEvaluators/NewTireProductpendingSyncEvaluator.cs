using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Evaluator;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetRepository.SyncEvaluators
{
	/// <summary>
	/// Reports whether pending new tire products need a sync: only rows created locally (negative Id)
	/// are uploaded, as in GetUpdatedNewTireProductpendingRecords.
	/// </summary>
	public class NewTireProductpendingSyncEvaluator : BaseSyncEvaluator, IRequireSyncCheck
	{
		public NewTireProductpendingSyncEvaluator(IToolboxAsyncSqliteConnection connection) : base(connection)
		{
		}

		public Task<bool> RequiresSync()
		{
			return ById<NewTireProductpending>();
		}
	}
}
