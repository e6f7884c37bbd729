/*
 * Collects three result lists from one sync call: inspection-group results, inspection upload
 * results and PerformanceTrackingTire records. Each list starts empty, so a reader can iterate it
 * without a null check unless something later assigns null.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System.Collections.Generic;

    public class INSTASyncResponseModel
    {
        public List<UntrackedInspectionGroupResponseModel> UntrackedVehicleInspectionGroupResponses { get; set; } = new List<UntrackedInspectionGroupResponseModel>();

        public List<UntrackedInspectionUploadResponse> UntrackedInspectionUploadResponses { get; set; } = new List<UntrackedInspectionUploadResponse>();

        public List<Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model.PerformanceTrackingTire> PerformanceTrackingTires { get;set;} = new List<Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model.PerformanceTrackingTire>();
    }
}
