/*
 * Row for a tirematics sensor mapped to a vehicle: sensor id, status and connectivity as raw
 * integers, mounting position code with both its descriptions, and the vehicle number.
 */
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class VehicleMappedTirematicsSensorModel
    {
        public Int32 Id { set; get; }
        public String SensorId { set; get; }
        public Int32 Status { set; get; }
        public Int32 Connectivity { set; get; }
        public String MountingPositionCode { set; get; }

        public String MountingPositionCode_Description { set; get; }
        public String MountingPositionCode_USDescription { set; get; }
        public String VehicleNumber { set; get; }
    }
}
