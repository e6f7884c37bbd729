/*
 * Reports that sync is needed when any UntrackedInspectionDetail row has a negative Id. The check
 * goes by Id alone, so no updated flag is read for this type.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Evaluator;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.UntrackedInspectionRepository.SyncEvaluators
{
    public class UntrackedInspectionDetailSyncEvaluator : BaseSyncEvaluator, IRequireSyncCheck
    {
        public UntrackedInspectionDetailSyncEvaluator(IToolboxAsyncSqliteConnection connection)
            : base(connection) { }

        public Task<bool> RequiresSync()
        {
            return ById<UntrackedInspectionDetail>();
        }
    }
}
