namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Byte-sized: left is 0 and right is 1.
    /// </summary>
    public enum StartingSide : byte
    {
        Left = 0,

        Right = 1,

        // Names used by callers elsewhere in the app; they come after the values above and have no
        // description or sort order of their own.
        Front,
        InboardSide,
        OutboardSide,
        Rear
    }
}
