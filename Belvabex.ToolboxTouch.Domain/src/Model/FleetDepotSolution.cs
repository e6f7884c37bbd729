/*
 * Maps a SQLite row pairing FleetDepotId with TirematicsSolutionId, keyed by Id, with an IsDeleted
 * flag; it implements IHasId.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetDepotSolution : IHasId
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int FleetDepotId { get; set; }
        public int TirematicsSolutionId { get; set; }
        public bool IsDeleted { get; set; }
    }
}
