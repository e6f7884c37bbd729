/*
 * Input to YardCheckReportCreationViewModel, which reads all five members and may overwrite the
 * group id after a sync.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class YardCheckReportCreationArgs
    {
        public int FleetId { get; set; }
        public int DepotId { get; set; }
        public int UntrackedVehicleInspectionGroupId { get; set; }
        public bool? IsLockedSurvey { get; set; }
        public bool HasImmediateActions { get; set; }
    }
}
