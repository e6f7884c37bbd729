namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Numbered from 1, so 0 matches no status.
    /// </summary>
    public enum TirematicsSensorStatus
    {
        InStock = 1,
        Installed = 2,

        // Names used by callers elsewhere in the app; they come after the values above and have no
        // description or sort order of their own.
        Removed,
        Used
    }
}
