/*
 * Reply counterpart to UpSyncModel, with one response section per sync area. The sections
 * themselves all start null. Inside them, the fleet profile section pre-creates empty lists, while
 * the vehicle section's list starts null.
 */
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UpSyncResponseModel
    {
        public FleetProfileSyncResponseModel FleetProfileSyncResponseModel { get; set; }
        public VehicleSyncResponseModel VehicleSyncResponseModel { get; set; }
        public INSTASyncResponseModel INSTASyncResponseModel { get; set; }
        public OOSTASyncResponseModel OOSTASyncResponseModel { get; set; }
        public TMSensorSyncResponseModel TMSensorSyncResponseModel { get; set; }
        public TrackerSyncResponseModel TrackerSyncResponseModel { get; set; }
        public UserFavoriteSyncResponseModel UserFavoriteSyncResponseModel { get; set; }
        public TOdometerReadingSyncResponseModel TOdometerReadingSyncResponseModel { get; set; }
        public TTrackedTireInspectionSyncResponseModel TTrackedTireInspectionSyncResponseModel { get; set; }
        /// <summary>
        /// Typed as the request-side PhotoUploadSyncModel rather than a separate response model, so
        /// it carries PhotoUploadLog records back.
        /// </summary>
        public PhotoUploadSyncModel PhotoUploadSyncModelResponseModel { get; set; }
    }

    /// <summary>
    /// All eight lists start empty, so readers can iterate them without null checks unless a caller
    /// replaces one with null.
    /// </summary>
    public class FleetProfileSyncResponseModel
    {
        public List<FleetResponseModel> ResponseFleets { get; set; } = new List<FleetResponseModel>();
        public List<FleetDepotResponseModel> ResponseDepots { get; set; } = new List<FleetDepotResponseModel>();
        public List<FleetNewTireResponseModel> ResponseFleetNewTires { get; set; } = new List<FleetNewTireResponseModel>();
        public List<FleetRetreadResponseModel> ResponseFleetRetreads { get; set; } = new List<FleetRetreadResponseModel>();
        public List<FleetVehicleResponseModel> ResponseFleetVehicles { get; set; } = new List<FleetVehicleResponseModel>();
        public List<FleetVisitResponseModel> ResponseFleetVisits { get; set; } = new List<FleetVisitResponseModel>();
        public List<NewTireProductPendingResponse> ResponseProductPendings { get; set; } = new List<NewTireProductPendingResponse>();
        public List<RetreadProductPendingResponse> ResponseRetreadPendings { get; set; } = new List<RetreadProductPendingResponse>();
    }
    public class VehicleSyncResponseModel
    {
        /// <summary>
        /// Unlike the fleet profile lists, this list is null until assigned.
        /// </summary>
        public List<VehicleUploadResponse> VehicleUploadResponses { get; set; }
    }
}
