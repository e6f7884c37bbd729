/*
 * Stores custom measurement values for one groove or rib of a tire inspection, in up to six
 * decimal rows. It links to the inspection by TestTrackedTireInspectionId and to the instruction's
 * custom measurement by TestInstructionCustomeMeasurementId. The two related objects at the end
 * are marked Ignore and are not stored.
 */
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestTrackedTireInspectionCM
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int TestTrackedTireInspectionId { get; set; }
        public int TestInstructionCustomeMeasurementId { get; set; }
        public int GrooveOrRibNumber { get; set; }
        public string MountGUID { get; set; }
        public byte? InspectionCategory { get; set; }
        /// <summary>
        /// The six rows are nullable, so any row without a value stays null.
        /// </summary>
        public decimal? Row1 { get; set; }
        public decimal? Row2 { get; set; }
        public decimal? Row3 { get; set; }
        public decimal? Row4 { get; set; }
        public decimal? Row5 { get; set; }
        public decimal? Row6 { get; set; }
        public byte? GrooveType { get; set; }
        public bool IsDeleted { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }

        [Ignore]
        public CustomMeasurementType CustomMeasurementType { get; set; }

        [Ignore]
        public TestInstructionCustomMeasurement TestInstructionCustomMeasurement { get; set; }
    }
}
