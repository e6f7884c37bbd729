/*
 * Extends Result for inspection data with a rollback flag and separate result lists for
 * inspections, fitment histories, photos and suggested services.
 */
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackerInspectionResultModel : Result
    {
        public bool IsRollback { get; set; }
        public List<Result> TrackedTireInspectionResult { get; set; }
        public List<Result> TrackedTireFitmentHistoryResult { get; set; }
        public List<TrackedTireInspectionPhotoResponseModel> TrackedTireInspectionPhotoResultModels { get; set; }
        public List<TrackedTireInspectionSuggestedServiceResponseModel> TrackedTireInspectionSuggestedServiceResultModels { get; set; }
    }
}
