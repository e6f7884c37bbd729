/*
 * One upload payload for a device, built from section objects that each group lists of records for
 * one area. The areas are fleet profile, vehicles, inspections, scrapped inspections, sensors,
 * tracked tires, favourites, test data and photo logs. The payload also carries a maintenance
 * e-mail parameter and a yard check report request. The INSTASyncModel and OOSTASyncModel lists
 * start empty, so callers can add to them at once. All other lists and every section stay null
 * until assigned, so readers must check them for null.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model.Report;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Carries CreatedDeviceID and DeviceId as two separate strings; nothing here sets or compares
    /// them.
    /// </summary>
    public class UpSyncModel
    {
        public string CreatedDeviceID { get; set; }
        public string DeviceId { get; set; }
        public FleetProfileSyncModel FleetProfileSyncModel { get; set; }
        public VehicleSyncModel VehicleSyncModel { get; set; }
        public INSTASyncModel INSTASyncModel { get; set; }
        public OOSTASyncModel OOSTASyncModel { get; set; }
        public TMSensorSyncModel TMSensorSyncModel { get; set; }
        public TrackerSyncModel TrackerSyncModel { get; set; }
        public UserFavoriteSyncModel UserFavoriteSyncModel { get; set; }
        public TOdometerReadingSyncModel TOdometerReadingSyncModel { get; set; }
        public TTrackedTireInspectionSyncModel TTrackedTireInspectionSyncModel { get; set; }
        public PhotoUploadSyncModel PhotoUploadSyncModel { get; set; }
        public TireMaintenanceEmail_Param TireMaintenanceEmail_Param { get; set; }
        public YardCheckReportRequest YardCheckReportRequest { get; set; }
    }

    /// <summary>
    /// Each list is null until assigned, so a section with no records may hold null rather than an
    /// empty list.
    /// </summary>
    public class FleetProfileSyncModel
    {
        public List<Fleet> Fleets { get; set; }
        public List<Depot> Depots { get; set; }
        public List<FleetNewTire> FleetNewTires { get; set; }
        public List<FleetRetread> FleetRetreads { get; set; }
        public List<FleetVehicleType> FleetVehicles { get; set; }
        public List<FleetVisit> FleetVisits { get; set; }

        public List<NewTireProductpending> NewTireProductPendings { get; set; }
        public List<RetreadProductPending> RetreadProductPendings { get; set; }
    }
    public class VehicleSyncModel
    {
        public List<VehicleUpload> VehicleUploads { get; set; }
    }
    /// <summary>
    /// The lists are created empty with the object, so Add works without a null check, and an
    /// unfilled section holds zero items rather than null.
    /// </summary>
    public class INSTASyncModel
    {
        public List<UntrackedVehicleInspectionGroup> UntrackedVehicleInspectionGroups { get; set; } = new List<UntrackedVehicleInspectionGroup>();
        public List<UntrackedInspectionUpload> UntrackedInspectionUploads { get; set; } = new List<UntrackedInspectionUpload>();
        public List<PerformanceTrackingTire> PerformanceTrackingTires { get; set; } = new List<PerformanceTrackingTire>();
    }
    /// <summary>
    /// Pairs one inspection group with a list of its UntrackedInspection records; the list is null
    /// until assigned.
    /// </summary>
    public class YardCheckSyncModel
    {
        public UntrackedVehicleInspectionGroup UntrackedVehicleInspectionGroup { get; set; }
        public List<UntrackedInspection> UntrackedInspections { get; set; }
    }
    /// <summary>
    /// As in INSTASyncModel, all four lists start empty rather than null.
    /// </summary>
    public class OOSTASyncModel
    {
        public List<ScannerCode> ScannerCodes { get; set; } = new List<ScannerCode>();
        public List<ScrappedInspectionGroup> ScrappedInspectionGroups { get; set; } = new List<ScrappedInspectionGroup>();
        public List<ScrappedInspection> ScrappedInspections { get; set; } = new List<ScrappedInspection>();
        public List<ScrappedInspectionPhoto> ScrappedInspectionPhotos { get; set; } = new List<ScrappedInspectionPhoto>();
    }
    public class TMSensorSyncModel
    {
        public List<TirematicsSensorPositionMapping> TirematicsSensorPositionMappings { get; set; }
        public List<TirematicsSensor> TirematicsSensors { get; set; }
    }
    /// <summary>
    /// The largest section holds eleven lists: tracked tires and their inspections, histories,
    /// costs, photos, suggested services and rim mappings, plus down-sync logs and odometer
    /// readings. Each list is null until assigned.
    /// </summary>
    public class TrackerSyncModel
    {
        public List<DownSyncLog> DownSyncLogs { get; set; }
        public List<TrackedTire> TrackedTires { get; set; }
        public List<OdometerReading> OdometerReadings { get; set; }
        public List<TrackedTireInspection> TrackedTireInspections { get; set; }
        public List<TrackedTireFitmentHistory> TrackedTireFitmentHistories { get; set; }
        public List<TrackedTireRetreadHistory> TrackedTireRetreadHistories { get; set; }
        public List<TrackedTireOtherCost> TrackedTireOtherCosts { get; set; }
        public List<TrackedTireInspectionPhoto> TrackedTireInspectionPhotos { get; set; }
        public List<TrackedTireInspectionSuggestedService> TrackedTireInspectionSuggestedServices { get; set; }
        public List<TrackedTireMovementHistory> TrackedTireMovementHistories { get; set; }
        public List<TrackedTireRimInspectionMapping> TrackedTireRimInspectionMappings { get; set; }

    }
    public class UserFavoriteSyncModel
    {
        public List<UserFavourite> UserFavourites { get; set; }
    }
    /// <summary>
    /// The test sections hold TestOdometerReading and TestTrackedTireInspection records, kept apart
    /// from the live TrackerSyncModel lists.
    /// </summary>
    public class TOdometerReadingSyncModel
    {
        public List<TestOdometerReading> TestOdometerReadings { get; set; }
    }
    public class TTrackedTireInspectionSyncModel
    {
        public List<TestTrackedTireInspection> TestTrackedTireInspections { get; set; }
        public List<TestTrackedTireInspectionPhoto> TestTrackedTireInspectionPhotos { get; set; }
    }
    /// <summary>
    /// This type is also reused as the photo section of UpSyncResponseModel.
    /// </summary>
    public class PhotoUploadSyncModel
    {
        public List<PhotoUploadLog> PhotoUploadLogs { get; set; }
    }

}
