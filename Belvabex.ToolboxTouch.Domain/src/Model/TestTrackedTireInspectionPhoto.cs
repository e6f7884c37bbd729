/*
 * Describes one tracked-tire inspection photo as a row in a SQLite table, using sqlite-net
 * attributes to set the key and skip a column. A separate class groups several such records in one
 * list.
 */
using System.Collections.Generic;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestTrackedTireInspectionPhoto
    {
        /// <summary>
        /// Id is the table's primary key, so it must be unique for each stored photo.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public int TestInstructionId { get; set; }
        public int TestTrackedTireId { get; set; }
        public int TestOdometerReadingId { get; set; }
	    public byte TestTrackedTireInspectionPhotoCategory { get; set; }
        public string PhotoPath { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public System.DateTime LastUpdateDateTime { get; set; }
        public string Comment { get; set; }
	    public int? DamageID { get; set; }
        public string ThumbnailPhotoPath { get; set; }
        public string MountingPositionCode { get; set; }
        public int? TestTrackedTireInspection { get; set; }
	    public bool IsUpdated { get; set; }
	    public bool IsDeleted { get; set; }
	    public string SurrogateId { get; set; }
        /// <summary>
        /// SQLite ignores Index, so it lives only in memory and is neither saved nor loaded with
        /// the row.
        /// </summary>
        [Ignore]
        public int Index { get; set; }
        public bool IsDownloaded { get; set; }
    }

    public class TestTrackedTireInspectionPhotoUpload
    {
        /// <summary>
        /// Public field, not a property, and null until something assigns it.
        /// </summary>
        public List<TestTrackedTireInspectionPhoto> Photos;
    }
}
