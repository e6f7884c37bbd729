/*
 * Records an approval of a test instruction by a user GUID and an approval-type byte, with audit
 * fields. The virtual TestInstruction property links back to the instruction.
 */
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestInstructionApprovedBy
    {
        public int TestInstructionId { get; set; }
        public Guid ApprovedByUserId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public byte ApprovalType { get; set; }

        public virtual TestInstruction TestInstruction { get; set; }
    }
}
