/*
 * Combines the per-entity checks into a single answer for the untracked inspection store. It
 * builds the group, inspection, detail and tire evaluators over one shared connection and runs
 * their checks together. It returns true as soon as any of them reports pending rows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.UntrackedInspectionRepository.SyncEvaluators;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.UntrackedInspectionRepository
{
    public class UntrackedInspectionSqliteRepositorySyncRequiredEvaluator
    {
        private readonly IToolboxAsyncSqliteConnection connection;

        public UntrackedInspectionSqliteRepositorySyncRequiredEvaluator(IToolboxAsyncSqliteConnection connection)
        {
            this.connection = connection;
        }

        public async Task<bool> RequiresSync()
        {
            // New evaluator instances are built on every call, and all four share the connection
            // that this class holds.
            var entitySeperatedSyncEvaluators = new Sync.Interfaces.IRequireSyncCheck[]
            {
                new UntrackedVehicleInspectionGroupSyncEvaluator(connection),
                new UntrackedInspectionSyncEvaluator(connection),
                new UntrackedInspectionDetailSyncEvaluator(connection),
                new PerformanceTrackingTireSyncEvaluator(connection)
            };

            // All four checks run at the same time. If any one of them faults, awaiting WhenAll
            // throws that exception instead of returning a result.
            var results = await Task.WhenAll(
                entitySeperatedSyncEvaluators.Select(s => s.RequiresSync())
            );

            // True if at least one evaluator returned true, and false only when all four returned
            // false.
            return results.Any(r => r);
        }
    }
}
