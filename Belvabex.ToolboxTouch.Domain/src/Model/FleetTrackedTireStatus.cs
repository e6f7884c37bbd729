/*
 * Maps a fleet to a tracked-tire status kept as a byte column. The ignored property casts that
 * byte to the enum on each read, so the enum itself is never stored.
 */
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetTrackedTireStatus
    {
        [PrimaryKey]
        public int Id { get; set; }
        [Indexed]
        public int FleetId { get; set; }
        public byte TrackedTireStatus { get; set; }
        [Ignore]
        public TrackedTireStatus TrackedTireStatusEnum => (TrackedTireStatus)TrackedTireStatus;

    }
}
