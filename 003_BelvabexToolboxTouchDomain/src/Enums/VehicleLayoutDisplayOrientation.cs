namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Portrait is 0, so it is the default value.
    /// </summary>
    public enum VehicleLayoutDisplayOrientation
    {
        Portrait = 0,
        LandscapeLeft = 1,
        LandscapeRight = 2,

        // Names used by callers elsewhere in the app; they come after the values above and have no
        // description or sort order of their own.
        Landscape,
        LandscapeDown,
        LandscapeUp,
        Square
    }
}
