/*
 * Row shape for one suggested service recorded against a mount's inspection, keyed by Id. The
 * service and the inspection category are stored as raw byte codes, and the fitment history link
 * may be null.
 */
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireInspectionSuggestedService
    {
        [PrimaryKey]
        public int Id { get; set; }
        public byte SuggestedService { get; set; }
        public string MountGUID { get; set; }
        public int? TrackedTireFitmentHistoryId { get; set; }
        public byte InspectionCategory { get; set; }
        public bool IsCurrent { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
