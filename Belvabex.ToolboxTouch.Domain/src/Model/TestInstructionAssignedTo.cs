/*
 * Records that a test instruction is assigned to a company, by instruction id and company id,
 * along with creation and update audit fields.
 */
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestInstructionAssignedTo
    {
        public int TestInstructionId { get; set; }
        public int AssignedToCompanyId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
