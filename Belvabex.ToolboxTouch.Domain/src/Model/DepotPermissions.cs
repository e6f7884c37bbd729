/*
 * View and edit flags for one depot, keyed by DepotId so each depot has at most one row.
 */
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class DepotPermissions
    {
        [PrimaryKey]
        public int DepotId { get; set; }

        public int FleetId { get; set; }

        public bool CanView { get; set; }

        public bool CanEdit { get; set; }
    }
}
