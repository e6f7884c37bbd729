/*
 * Row shape for one stored inspection photo, tied to a mount by MountGUID and, through a nullable
 * id, optionally to a fitment history record. The class has no logic, only columns for the SQLite
 * layer to map.
 */
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireInspectionPhoto
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string SurrogateId { get; set; }
        public string MountGUID { get; set; }
        public int? TrackedTireFitmentHistoryId { get; set; }
        public string PhotoPath { get; set; }
        public byte InspectionCategory { get; set; }
        public bool IsCurrent { get; set; }
        public bool IsDeleted { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public bool IsPhotoPathUpdated { get; set; }
        public bool IsUpdated { get; set; }
    }
}
