/*
 * Carries the sort and recency settings for an untracked inspection vehicle search. The two sort
 * flags are stored independently, so both may be true, and VehicleLastSeenDays is not
 * range-checked.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection
{
    public class UntrackedInspectionVehicleSearchFilterArgs
    {
        public UntrackedInspectionVehicleSearchFilterArgs(
            bool isSortBySeverity,
            bool isSortByDaysSeenLastInspection,
            int vehicleLastSeenDays)
        {
            IsSortBySeverity = isSortBySeverity;
            IsSortByDaysSeenLastInspection= isSortByDaysSeenLastInspection;
            VehicleLastSeenDays = vehicleLastSeenDays;
        }

        public int VehicleLastSeenDays { get; }
        public bool IsSortBySeverity { get; }
        public bool IsSortByDaysSeenLastInspection { get; }
    }
}
