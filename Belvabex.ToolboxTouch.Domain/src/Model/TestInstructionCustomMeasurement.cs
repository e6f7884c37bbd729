/*
 * Links a test instruction to a custom measurement type and stores an input count, keyed by Id,
 * with an IsDeleted flag and creation and update audit fields.
 */
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestInstructionCustomMeasurement
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int TestInstructionId { get; set; }
        public int CustomMeasurementTypeId { get; set; }
        public int NoOfInput { get; set; }
        public bool IsDeleted { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
