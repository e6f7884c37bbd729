/*
 * Row that pairs a tire inspection with a rim inspection, linking each side by its inspection id,
 * fitment history id and mount GUID. Every link is nullable, so a row can hold only part of the
 * pairing.
 */
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireRimInspectionMapping
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int? TrackedTireInspectionId { get; set; }

        public int? TrackedTireFitmentHistoryId { get; set; }

        public int? TrackedRimInspectionId { get; set; }

        public int? TrackedRimFitmentHistoryId { get; set; }

        public string TrackedTireMountGUID { get; set; }

        public string TrackedRimMountGUID { get; set; }
        public bool IsDeleted { get; set; }

        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public bool IsUpdated { get; set; }
    }
}
