/*
 * Stores three fitment-time and three inspection-time decimal readings for one groove of a tracked
 * tire inspection, with audit fields and a deletion flag.
 */
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestTrackedTireInspectionHT
    {
        /// <summary>
        /// The key is a string, unlike the int Id of the inspection this row points to.
        /// </summary>
        [PrimaryKey]
        public string IdTemp { get; set; }
        public int TestTrackedTireInspectionId { get; set; }
        public string Groove { get; set; }
        public decimal? FitmentRow1 { get; set; }
        public decimal? FitmentRow2 { get; set; }
        public decimal? FitmentRow3 { get; set; }
        public decimal? InspectionRow1 { get; set; }
        public decimal? InspectionRow2 { get; set; }
        public decimal? InspectionRow3 { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public bool IsDeleted { get; set; }
    }
}
