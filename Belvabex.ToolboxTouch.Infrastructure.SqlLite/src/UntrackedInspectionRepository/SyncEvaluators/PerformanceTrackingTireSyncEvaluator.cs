/*
 * Reports that sync is needed whenever any PerformanceTrackingTire row has IsUpdated set. The sign
 * of its Id plays no part, because the check uses ByIsUpdated only.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Evaluator;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.UntrackedInspectionRepository.SyncEvaluators
{
    public class PerformanceTrackingTireSyncEvaluator : BaseSyncEvaluator, IRequireSyncCheck
    {
        public PerformanceTrackingTireSyncEvaluator(IToolboxAsyncSqliteConnection connection)
            : base(connection) { }

        public Task<bool> RequiresSync()
        {
            return ByIsUpdated<PerformanceTrackingTire>();
        }
    }
}
