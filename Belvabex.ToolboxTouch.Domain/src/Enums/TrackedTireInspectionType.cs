namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Kind of a tracked tyre inspection row, stored as a number in InspectionType.
    /// </summary>
    public enum TrackedTireInspectionType
    {
        Fitment = 1,
        Closing = 2,
        Demount = 3
    }
}
