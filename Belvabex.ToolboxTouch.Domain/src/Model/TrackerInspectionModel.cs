/*
 * Shapes an inspection payload for one vehicle: a last-download time, given both as a DateTime and
 * as a string, plus a list of per-tire groups.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackerInspectionModel : ValidatableBindableBase
    {
        public DateTime LastDownload { get; set; }
        public string LastDownloadString { get; set; }
        public int IndividualVehicleId { get; set; }
        public List<TrackedTireInspectionDTO> TrackedTireInspectionDTO { get; set; }
    }
    /// <summary>
    /// Bundles one tracked tire with its lists of inspections and fitment histories.
    /// </summary>
    public class TrackedTireInspectionDTO : ValidatableBindableBase
    {
        public TrackedTire TrackedTire { get; set; }
        public List<TrackedTireInspection> TrackedTireInspection { get; set; }
        public List<TrackedTireFitmentHistory> TrackedTireFitmentHistory { get; set; }
    }
}
