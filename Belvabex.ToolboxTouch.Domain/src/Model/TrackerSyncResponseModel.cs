/*
 * Gathers per-record results from one sync for tracked tires, odometer readings, inspections,
 * fitment, retread, other-cost and movement history, and rim inspection mappings. None of the
 * eight lists is initialized, so any list that was never assigned stays null and callers must
 * check it before iterating.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System.Collections.Generic;

    public class TrackerSyncResponseModel
    {
        public List<TrackedTireResponseModel> TrackedTireResponseModels { get; set; }

        public List<OdometerReadingResponseModel> OdometerReadingResponseModels { get; set; }

        public List<TrackedTireInspectionResponseModel> TrackedTireInspectionResponseModels { get; set; }

        public List<TrackedTireFitmentHistoryResponseModel> TrackedTireFitmentHistoryResponseModels { get; set; }

        public List<TrackedTireRetreadHistoryResponseModel> TrackedTireRetreadHistoryResponseModels { get; set; }

        public List<TrackedTireOtherCostResponseModel> TrackedTireOtherCostResponseModels { get; set; }

        public List<TrackedTireMovementHistoryResponseModel> TrackedTireMovementHistoryResponseModels { get; set; }

        public List<TrackedTireRimInspectionMappingResponseModel> TrackedTireRimInspectionMappingResponseModels { get; set; }
    }
}
