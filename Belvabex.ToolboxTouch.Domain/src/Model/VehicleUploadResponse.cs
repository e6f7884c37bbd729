/*
 * Pairs the shared outcome fields with one VehicleUpload, exposed as vehicleUpload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class VehicleUploadResponse : ResponseResult
    {
        public VehicleUpload vehicleUpload { get; set; }
    }
}
