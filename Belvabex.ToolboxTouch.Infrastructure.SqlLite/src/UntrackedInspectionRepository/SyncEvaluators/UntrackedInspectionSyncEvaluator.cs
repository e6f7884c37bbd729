/*
 * Answers the sync question for UntrackedInspection rows through ByIdAndIsUpdated. A single row
 * counts if its Id is negative or its IsUpdated flag is set.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Evaluator;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.UntrackedInspectionRepository.SyncEvaluators
{
    /// <summary>
    /// Determines whether the repository has anything to synchronise with the remote database.
    /// </summary>
    public class UntrackedInspectionSyncEvaluator : BaseSyncEvaluator, IRequireSyncCheck
    {
        public UntrackedInspectionSyncEvaluator(IToolboxAsyncSqliteConnection connection) 
            : base(connection)
        {
        }

        /// <summary>
        /// Returns the base task directly, with no await of its own, so any exception from the
        /// query reaches the caller through that task.
        /// </summary>
        public Task<bool> RequiresSync()
        {
            return ByIdAndIsUpdated<UntrackedInspection>();
        }
    }
}
