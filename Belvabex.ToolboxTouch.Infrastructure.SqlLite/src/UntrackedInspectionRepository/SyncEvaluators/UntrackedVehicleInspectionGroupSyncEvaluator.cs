/*
 * Reports that sync is needed only when a group that is pending, because its Id is negative or
 * IsUpdated is set, also has at least one UntrackedInspection linked to it. It first loads the
 * pending groups, then queries each group's inspections at the same time, and finally checks
 * whether any of those result lists is non-empty.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Evaluator;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.UntrackedInspectionRepository.SyncEvaluators
{
    public class UntrackedVehicleInspectionGroupSyncEvaluator : BaseSyncEvaluator, IRequireSyncCheck
    {
        public UntrackedVehicleInspectionGroupSyncEvaluator(IToolboxAsyncSqliteConnection connection) 
            : base(connection) { }

        public async Task<bool> RequiresSync()
        {
            var vigs = await connection.Table<UntrackedVehicleInspectionGroup>()
                                       .Where(x => x.Id < 0 || x.IsUpdated)
                                       .ToListAsync();

            // Select is lazy, so the per-group queries only start when Task.WhenAll enumerates
            // this sequence.
            var allInspections = vigs.Select(ig => connection
                                                 .Table<UntrackedInspection>()
                                                 .Where(inspection => inspection.UntrackedVehicleInspectionGroupId == ig.Id)
                                                 .ToListAsync());

            var all = await Task.WhenAll(allInspections);

            // If no groups are pending, the result is false. For example, pending groups -1 and 4
            // where only group 4 has inspections gives true, while a pending group with no
            // inspections counts for nothing.
            return all.Any(set => set.Any());
        }
    }
}
