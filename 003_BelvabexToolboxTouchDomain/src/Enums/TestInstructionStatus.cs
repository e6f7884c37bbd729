namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Numbered from 1, so 0 matches no status.
    /// </summary>
    public enum TestInstructionStatus
    {
        Pending = 1,
        Approved = 2,
        Rejected = 3,

        // Names used by callers elsewhere in the app; they come after the values above and have no
        // description or sort order of their own.
        Completed,
        Failed
    }
}
