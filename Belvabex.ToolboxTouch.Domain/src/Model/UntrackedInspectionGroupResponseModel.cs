/*
 * Pairs the shared outcome fields with an UntrackedVehicleInspectionGroup, exposed as
 * untrackedInspectionGroup.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UntrackedInspectionGroupResponseModel : ResponseResult
    {
        public UntrackedVehicleInspectionGroup untrackedInspectionGroup { get; set; }
    }
}
