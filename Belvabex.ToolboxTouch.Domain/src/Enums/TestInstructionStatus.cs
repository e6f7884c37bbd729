/*
 * Review outcome of a test instruction, numbered from 1, not 0.
 */
namespace Belvabex.ToolboxTouch.Domain.Enums
{
    public enum TestInstructionStatus
    {
        Pending = 1,
        Approved = 2,
        Rejected = 3
    }
}
