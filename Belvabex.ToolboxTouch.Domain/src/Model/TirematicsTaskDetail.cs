using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Open Tirematics tasks of a vehicle, per mounting position.
    /// </summary>
    public class TirematicsTaskDetail
    {
        public int VehicleId { get; set; }
        public int FleetLocationId { get; set; }
        public List<PositionTaskDetail> PositionTaskDetails { get; set; }
    }
}
