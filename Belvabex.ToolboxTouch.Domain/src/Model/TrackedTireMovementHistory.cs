/*
 * Row shape for one movement event of a tracked tire. TrackedTireId is always set, while each of
 * the five nullable ids can point at the inspection, fitment, repair, retread or regroove record
 * the event belongs to.
 */
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireMovementHistory
    {
        [PrimaryKey]
        public int Id { get; set; }
        public DateTime? MovementDateTime { get; set; }
        public byte Activity { get; set; }
        public int TrackedTireId { get; set; }
        public int? TrackedTireInspectionId { get; set; }
        public int? TrackedTireFitmentHistoryId { get; set; }
        public int? TrackedTireRepairHistoryId { get; set; }
        public int? TrackedTireRetreadHistoryId { get; set; }
        public int? TrackedTireRegrooveHistoryId { get; set; }
        public bool IsDeleted { get; set; }
        public string LinkId { get; set; }
        public bool IsUpdated { get; set; }

        /// <summary>
        /// MaxLength caps this SQLite column at 50 characters; LastUpdateBy below has the same cap.
        /// </summary>
        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
