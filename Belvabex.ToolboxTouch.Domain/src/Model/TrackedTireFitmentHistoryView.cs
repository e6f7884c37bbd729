using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// One row of a tracked tyre's fitment history, with the mounting position names for display.
    /// </summary>
    public class TrackedTireFitmentHistoryView : IHasId
    {
        public int Id { get; set; }
        public int TrackedTireId { get; set; }
        public int InspectionType { get; set; }
        public string InspectionTypeName { get; set; }
        public DateTime? LastInspectionDateTime { get; set; }
        public string MountingPositionCode { get; set; }
        public string MountingPositionDescription { get; set; }
        public string USMountingPositionDescription { get; set; }
        public string DisplayMountingPositionDescription { get; set; }
        public string VehicleNumber { get; set; }
    }
}
