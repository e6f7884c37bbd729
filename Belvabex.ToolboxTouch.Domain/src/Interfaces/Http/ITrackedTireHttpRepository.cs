/*
 * Declares the asynchronous contract for tracked tires and their related records: inspections,
 * retread, fitment and movement histories, other costs, odometer readings, rim inspection
 * mappings, suggested services and photos. Most Get members take a fleet or vehicle id together
 * with a lastDownload or lastDate string. GetTrackedTireById, GetOdometerbyIndividualVehicleId and
 * GetAllOdometerReadingsByUserFavourite are the exceptions. Tire and history uploads return
 * TrackedTireResultModel, while inspection uploads return a list of TrackerInspectionResultModel.
 * Photos come down as byte arrays and go up as caller-supplied streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    public interface ITrackedTireHttpRepository
    {
        Task<List<TrackedTire>> GetAllTrackedTiresbyFleetId(int fleetId, string lastDownload);
        Task<List<TrackedTireInspection>> GetAllTrackedTireInspections(int fleetId, string lastDownload);
        Task<List<TrackedTireInspection>> GetTrackedTireInspectionByVehicleId(int vehicleId, string lastDownload);
        Task<List<TrackedTireRetreadHistory>> GetAllTrackedTireRetreadHistorysbyFleetId(int fleetId, string lastDownload);
        Task<List<TrackedTireFitmentHistory>> GetAllTrackedTireFitmentHistorysbyFleetId(int fleetId, string lastDownload);
        Task<List<TrackedTireFitmentHistory>> GetTrackedTireFitmentHistoryByVehicleId(int vehicleId, string lastDownload);
        Task<TrackedTire> GetTrackedTireById(int trackedTireId);
        Task<List<TrackedTireOtherCost>> GetAllTrackedTireOtherCostsbyFleetId(int fleetId, string lastDownload);
        Task<List<OdometerReading>> GetAllOdometerReadingsByFleetId(int fleetId, string lastDownload);
        Task<List<TrackedTire>> GetTrackedTireByVehicleId(int individualVehicleId, string lastDownload);

        /// <summary>
        /// Same name and signature as the odometer upload on IVehicleHttpRepository.
        /// </summary>
        Task<Result> UploadOdoMeterReadingAsync(OdometerReading odometerReading);
        Task<List<TrackerInspectionResultModel>> UploadTrackerInspectionModelAsync(TrackerInspectionModel trackerInspectionModel);
        Task<TrackedTireResultModel> UploadTrackedTireAsync(TrackedTire trackedTire);
        Task<TrackedTireResultModel> UploadTrackedTireFitmentHistoryAsync(TrackedTireFitmentHistory trackedTireFitmentHistory);
        Task<TrackedTireResultModel> UploadTrackedTireRetreadHistoryAsync(TrackedTireRetreadHistory trackedTireRetreadHistory);
        Task<TrackedTireResultModel> UploadTrackedTireOtherCostAsync(TrackedTireOtherCost trackedTireOtherCost);
        /// <summary>
        /// Takes a DateTime alongside the vehicle id and returns a single reading rather than a
        /// list.
        /// </summary>
        Task<OdometerReading> GetOdometerbyIndividualVehicleId(int individualVehicleId, DateTime datatime);
        Task<OdometerReading> UpdateOdometerByIndividualVehicleId(OdometerReading odometerReading);

        Task<byte[]> DownloadTrackedTirePhotoByTireId(int tireId);
        /// <summary>
        /// Parameter order differs from UploadTrackedTireInspectionPhotoAsync: here the stream
        /// comes first, there the photo id comes first, so positional calls must follow each
        /// signature.
        /// </summary>
        Task<bool> UploadTrackedTirePhotoAsync(Stream stream, int trackedTireId, string photoFileName);

        Task<List<TrackedTireInspectionPhoto>> GetAllTrackedTireInspectionPhotos(int fleetId, string lastDownload);

        Task<List<TrackedTireInspectionSuggestedService>> GetAllTrackedTireInspectionSuggestedServices(int fleetId, string lastDownload);

        Task<bool> UploadTrackedTireInspectionPhotoAsync(int inspectionPhotoId, string name, Stream stream);

        Task<List<TrackedTireMovementHistory>> GetAllTrackedTireMovementHistoryByFleetId(int fleetId, string lastDate);
 
        Task<List<TrackedTireRimInspectionMapping>> GetAllTrackedTireRimInspectionMappingByFleetId(int fleetId, string lastDate);
 
        /// <summary>
        /// Unlike the fleet-based odometer download, this one takes no fleet id or lastDownload
        /// string.
        /// </summary>
        Task<List<OdometerReading>> GetAllOdometerReadingsByUserFavourite();
    }
}
