using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Tirematics state of one vehicle, as the Tirematics service returns it.
    /// </summary>
    public class TirematicsVehicleEntity
    {
        public string VehicleId { get; set; }
        public DateTime? VehicleLastSeen { get; set; }
        public int? VehicleStatus { get; set; }
        public List<PositionDetail> PositionDetails { get; set; }
    }
}
