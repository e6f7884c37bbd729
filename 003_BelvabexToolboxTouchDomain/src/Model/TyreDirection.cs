namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Byte-sized: InnerFirst is 0 and OuterFirst is 1.
    /// </summary>
    public enum TyreDirection : byte
    {
        InnerFirst = 0,

        OuterFirst = 1,

        // Names used by callers elsewhere in the app; they come after the values above and have no
        // description or sort order of their own.
        Clockwise,
        CounterClockwise,
        Left,
        Right
    }
}
