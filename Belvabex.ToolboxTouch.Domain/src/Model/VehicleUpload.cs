using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A vehicle with its standards and axle details, as uploaded to the server.
    /// </summary>
    public class VehicleUpload
    {
        public Vehicle Vehicle { get; set; }
        public List<VehicleStandard> VehicleStandards { get; set; }
        public List<VehicleAxleDetail> VehicleAxleDetails { get; set; }
        public string VehicleLastInspectionDate { get; set; }
    }
}
