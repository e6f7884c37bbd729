/*
 * Holds a test instruction record: ids, title, reference number, stage, status values, counts,
 * unit-of-measure codes, and flags for hiding the shoulder and applying pressure and DOT facing.
 * sqlite-net does not store the members marked Ignore, which are the translated status, the
 * approver and the requester, so they must be set separately.
 */
using System;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestInstruction
    {
        public int TestInstructionId { get; set; }
        public string CountryName { get; set; }
        public string PICName { get; set; }
        public long? row_id { get; set; }
        public string Title { get; set; }
        public string ReferenceNumber { get; set; }
        public DateTime CreatedDateTime { get; set; }
        /// <summary>
        /// Kept as a string, unlike the DateTime used for CreatedDateTime.
        /// </summary>
        public string ExpectedNextInspectionDateTime { get; set; }
        public byte Stage { get; set; }
        public string InstructionStatus { get; set; }
        public int? InspectionNumber { get; set; }
        public int? TrackedTireIdCount { get; set; }
        public bool ApplyApprovalProcess { get; set; }
        public byte? Status { get; set; }
        public int DocumentCount { get; set; }
        /// <summary>
        /// The four UOM codes are nullable bytes, so each one can be unset on its own.
        /// </summary>
        public byte? UOMTreadDepth { get; set; }
        public byte? UOMMileage { get; set; }
        public byte? UOMNumberOfMeasurement { get; set; }
        public byte? UOMPressureUnit { get; set; }
        public bool HideShoulder { get; set; }
        public bool ApplyPressure { get; set; }
        public bool ApplyDOTFacing { get; set; }
        public decimal? MaxTreadDepthVariation { get; set; }
        [Ignore]
        public string InstructionStatusTranslated { get; set; }

        [Ignore]
        public TestInstructionApprovedBy approverInspection { get; set; }
        [Ignore]
        public TestInstructionAssignedTo requester { get; set; }
        public string StatusEnabled { get; set; }
    }
}
