/*
 * Sort keys for the untracked inspection vehicle search.
 */
namespace Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection
{
    public enum UntrackedInspectionVehicleSearchSortOrder
    {
        Severity,

        DaysSeenLastInspection
    }
}
