/*
 * The data sent when a task is resolved. It has no persistence attributes, and every value is a
 * string except the nullable int feedback code. ResolvedDate is also text, so the sender chooses
 * its format.
 */
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Resolution of a Tirematics task, sent to the server.
    /// </summary>
    public class UpdateTirematicsTaskModel
    {
        public string VehicleId { get; set; }
        public string FleetLocationId { get; set; }
        public string MountingPosition { get; set; }
        public string SensorId { get; set; }
        public string TaskCode { get; set; }
        public int? UserPredictiveTaskFeedback { get; set; }
        public string ResolvedDate { get; set; }
        public string ResolvedBy { get; set; }
    }
}
