/*
 * Passes a fleet, a depot, and the critical and warning tire counts to a vehicles report screen.
 * The counts are stored without checks and cannot change afterwards.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection
{
    public class UntrackedInspectionVehiclesReportArgs
    {
        public UntrackedInspectionVehiclesReportArgs(int fleetId, int depotId, int criticalTireCount, int warningTireCount)
        {
            FleetId = fleetId;
            DepotId = depotId;
            CriticalTireCount = criticalTireCount;
            WarningTireCount = warningTireCount;
        }

        public int FleetId { get; }
        public int DepotId { get; }
        public int CriticalTireCount { get; }
        public int WarningTireCount { get; }
    }
}
