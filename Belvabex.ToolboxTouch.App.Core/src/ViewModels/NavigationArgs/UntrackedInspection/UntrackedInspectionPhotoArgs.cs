/*
 * Identifies the fleet, inspection, mounting position and vehicle layout for an untracked
 * inspection photo screen. All four values are fixed at construction and cannot change later.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection
{
    public class UntrackedInspectionPhotoArgs
    {
        public UntrackedInspectionPhotoArgs(int fleetId, int inspectionId, string mountingPositionCode, int vehicleLayoutId)
        {
            FleetId = fleetId;
            InspectionId = inspectionId;
            MountingPositionCode=mountingPositionCode;
            VehicleLayoutId = vehicleLayoutId;
        }

        public string MountingPositionCode { get; }
        public int InspectionId { get; }

        public int FleetId { get; }
        public int VehicleLayoutId { get; }
    }
}
