/*
 * Inspection and inspection-photo results plus a conflict flag; neither list has an initializer,
 * so each is null until assigned.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System.Collections.Generic;

    public class TTrackedTireInspectionSyncResponseModel
    {
        public bool HasConflict { get; set; }

        public List<TestTrackedTireInspectionResponse> TestTrackedTireInspectionResponses { get; set; }

        public List<TestTrackedTireInspectionPhotoResponse> TestTrackedTireInspectionPhotoResponses { get; set; }
    }
}
