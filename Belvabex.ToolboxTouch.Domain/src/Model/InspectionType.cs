namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Mount, Demount and Inspection are numbered differently here than in InspectionAction.
    /// </summary>
    public enum InspectionType
    {
        Mount = 0,

        Demount = 1,

        Inspection = 2,

        // Names used by callers elsewhere in the app; they come after the values above and have no
        // description or sort order of their own.
        YardCheck
    }
}
