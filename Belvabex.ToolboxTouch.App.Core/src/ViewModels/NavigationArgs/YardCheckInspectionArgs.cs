/*
 * The vehicle and inspection group passed into a yard check inspection, plus a result type with
 * one flag saying whether a new inspection was completed.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class YardCheckInspectionArgs
    {
        public Vehicle Vehicle { get; set; }
        public UntrackedVehicleInspectionGroup InspectionGroup { get; set; }
    }

    public class YardCheckInspectionResult
    {
        public bool IsNewInspectionCompleted { get; set; }
    }
}
