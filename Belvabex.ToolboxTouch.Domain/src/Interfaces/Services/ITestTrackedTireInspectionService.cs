/*
 * Declares the contract for test tracked tire inspections and their child lists (RTD, HT, damage,
 * IW, CM, photos), test odometer readings, view test tracked tires and custom measurement types.
 * Download members take a test instruction id, or nothing, and return no data, so callers read
 * results back through the Get members. New records take ids from the GetNextNew members before
 * the Save members store them. Inspections and odometer readings each have their own sync-up
 * check, push, UpSyncModel fill, response handler and failure handler, several with a
 * vehicle-scoped variant.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    /// <summary>
    /// Declares IsSyncUpRequiredAsync and DoSyncUpAsync with the same signatures as
    /// ISyncRequiredService but does not inherit it, so an implementation cannot be used where
    /// ISyncRequiredService is expected.
    /// </summary>
    public interface ITestTrackedTireInspectionService
    {
        Task SaveTestTrackedTireInspection(TestTrackedTireInspection testTrackedTireInspection);

        /// <summary>
        /// The child Save members take whole lists, one call per kind of child for an inspection.
        /// </summary>
        Task SaveTestTrackedTireInspectionRTDs(List<TestTrackedTireInspectionRTD> testTrackedTireInspectionRTDs);

        Task SaveTestTrackedTireInspectionHTs(List<TestTrackedTireInspectionHT> testTrackedTireInspectionHTs);

        Task SaveTestTrackedTireInspectionDamages(List<TestTrackedTireInspectionDamage> testTrackedTireInspectionDamages);
        Task SaveTestTrackedTireInspectionIWs(List<TestTrackedTireInspectionIW> testTrackedTireInspectionIWs);
        Task<ViewTestTrackedTire> GetViewTestTrackedTiresById(int Id);
        Task<TestTrackedTiresRTD> GetTestTrackedTiresRTDByTrackedTireId(int Id);
        /// <summary>
        /// Results are filtered on country, test instruction and vehicle together.
        /// </summary>
        Task<List<TestTrackedTireInspectionInfo>> GetTestTrackedTireInspectionInfo(int countryId, int testInstructionId, int vehicleId);
        Task<TestTrackedTireInspection> GetTestTrackedTireInspection(int testTrackedTireInspectionId);

        /// <summary>
        /// None of the Download members return data to the caller.
        /// </summary>
        Task DownloadTestTrackedTireRTDByTestInstruction(int testInstructionId);

        Task DownloadTestTrackedTiresByTestInstruction(int testInstructionId);

        Task DownloadTestTrackedTireInspectionByTestInstructionIdAsync(int testInstructionId);

        Task DownloadTestTrackedTireInspectionHTByTestInstructionIdAsync(int testInstructionId);

        Task DownloadTestTrackedTireInspectionRTDByTestInstructionIdAsync(int testInstructionId);

        Task DownloadTestTrackedTireInspectionDamageByTestInstructionIdAsync(int testInstructionId);
        Task DownloadTestTrackedTireInspectionCMByTestInstructionIdAsync(int testInstructionId);

        Task DownloadTestTrackedTireInspectionIWByTestInstructionIdAsync(int testInstructionId);

        Task DownloadTestOdometerReadingsByTestInstructionId(int testInstructionId);

        Task DownloadTestTrackedTireInspectionPhotosByTestInstruction(int testInstructionId);


        /// <summary>
        /// Takes a string rather than an id, unlike the photo download by test instruction above.
        /// </summary>
        Task DownloadTestTrackedTireInspectionPhotoAsync(string testTrackedTireInspectionPhoto);

        /// <summary>
        /// An overload below also takes a testInstructionID; this one filters on vehicle only.
        /// </summary>
        Task<TestOdometerReading> GetLatestTestOdometerreadingByVehicleId(int vehicleId);

        Task<List<TestOdometerReading>> GetTestOdometerReadingsByVehicleId(int vehicleId);

        /// <summary>
        /// Takes both a vehicle and an odometer id; the odometer id alone does not select the
        /// inspections.
        /// </summary>
        Task<List<TestTrackedTireInspection>> GetTestTrackedTireInspectionByOdometer(int vehicleId, int odometerId);
        Task<List<TestTrackedTireInspection>> GetTestTrackedTireInspectionByVehicleId(int vehicleId);
        Task<List<TestTrackedTireInspectionRTD>> GetTestTrackedTireInspectionRTDs(int testTrackedTireInspectionId);

        Task<List<TestTrackedTireInspectionHT>> GetTestTrackedTireInspectionHTs(int testTrackedTireInspectionId);

        Task<List<TestTrackedTireInspectionDamage>> GetTestTrackedTireInspectionDamages(int testTrackedTireInspectionId);

        /// <summary>
        /// Each GetNextNew member gives an id for one kind of record (inspection, odometer, damage,
        /// photo, IW, CM); they are not interchangeable.
        /// </summary>
        Task<int> GetNextNewInspectionIdAsync();

        /// <summary>
        /// Same signature as ISyncRequiredService.IsSyncUpRequiredAsync; the vehicle variant below
        /// narrows the check to one vehicle.
        /// </summary>
        Task<bool> IsSyncUpRequiredAsync();
        Task<bool> IsSyncUpRequiredByVehicleIdAsync(int vehicleId);

        /// <summary>
        /// Inspection sync returns a list of Result, while DoOdometerSyncUpAsync returns a single
        /// Result.
        /// </summary>
        Task<List<Result>> DoSyncUpAsync();

        Task<bool> IsOdometerSyncUpRequiredAsync();

        /// <summary>
        /// Returns a bool outcome rather than the stored reading.
        /// </summary>
        Task<bool> SaveTestOdometerReadings(TestOdometerReading testOdometerReadings);

        Task<int> GetNextNewTestOdometerIdAsync();

        Task<TestOdometerReading> GetTestOdometerreadingById(int id);

        Task<Result> DoOdometerSyncUpAsync();

        /// <summary>
        /// Same parameters as the odometer lookup above, but limited to locally created
        /// inspections.
        /// </summary>
        Task<List<TestTrackedTireInspection>> GetLocallyCreatedTestTrackedTireInspectionByOdometer(int vehicleId, int odometerId);

        Task<List<TestTrackedTireInspection>> GetLocallyCreatedTestTrackedTireInspection(int testInstructionId, int vehicleId);

        Task<List<ViewTestTrackedTire>> GetViewTestTrackedTiresByTestInstructionId(int testInstructionId, int fleetId);

        /// <summary>
        /// Returns a bool, while UpdateViewTestTrackedTiresById returns nothing.
        /// </summary>
        Task<bool> SaveViewTestTrackedTires(ViewTestTrackedTire viewTestTrackedTire);

        /// <summary>
        /// Each Delete member takes the parent inspection id, not child ids.
        /// </summary>
        Task DeleteExistingTestTrackedTireInspectionsHT(int testTrackedTireInspectionId);

        Task DeleteExistingTestTrackedTireInspectionsRTD(int testTrackedTireInspectionId);

        Task DeleteExistingTestTrackedTireInspectionsDamageByInspectionId(int testTrackedTireInspectionId);

        Task DeleteExistingTestTrackedTireInspectionsIWByInspectionId(int testTrackedTireInspectionId);

        Task<int> GetNextNewTestTrackedTireInspectionDamageIdAsync();

        Task UpdateViewTestTrackedTiresById(ViewTestTrackedTire viewTestTrackedTire);

        Task<List<TestTrackedTireInspectionPhoto>> GetTestTrackedTireInspectionPhotosAsync(int testTrackedTireinspectionId);

        Task DeleteExistingTestTrackedTireInspectionsPhotoByInspectionId(int testTrackedTireInspectionId);

        Task SaveTestTrackedTireInspectionPhotos(List<TestTrackedTireInspectionPhoto> testTrackedTireInspectionPhotos);

        Task<int> GetNextNewTestTrackedTireInspectionPhotoIdAsync();

        Task<TestTrackedTireInspectionPhoto> GetTestTrackedTireInspectionPhotosByIDAsync(int testTrackedTireinspectionPhotoId);

        Task<List<TestTrackedTireInspectionIW>> GetTestTrackedTireInspectionIWs(int testTrackedTireInspectionId);

        Task<int> GetNextNewTestTrackedTireInspectionIWIdAsync();

        Task DownloadAllCustomMeasurementTypes();

        Task DownloadAllCustomMeasurementTypeLanguages();

        Task DownloadAllTestInstructionCustomMeasurements();

        /// <summary>
        /// The languageCode picks which language texts come with the measurement types.
        /// </summary>
        Task<List<CustomMeasurementType>> GetCustomMeasurementTypeByTestInstructionId(int testInstructionId, string languageCode);

        Task<int> GetNextNewTestTrackedTireInspectionCMIdAsync();

        Task DeleteExistingTestTrackedTireInspectionsCMByInspectionId(int testTrackedTireInspectionId);

        Task<TestInstructionCustomMeasurement> GetTestInstructionCustomMeasurementById(int testInstructionCustomMeasurementId);

        Task<List<TestTrackedTireInspectionCM>> GetTestTrackedTireInspectionCMs(int testTrackedTireInspectionId);

        Task SaveTestTrackedTireInspectionCMs(List<TestTrackedTireInspectionCM> testTrackedTireInspectionCMs);

        /// <summary>
        /// The vehicle-scoped form has its own name here, while the inspection form below is an
        /// overload.
        /// </summary>
        Task SetUpdatedOdometerData(UpSyncModel upSyncModel);

        Task SetUpdatedOdometerDataByVehicleId(UpSyncModel upSyncModel, int vehicleId);
        Task SetUpdatedTrackTireInspectionData(UpSyncModel upSyncModel);

        /// <summary>
        /// Overload with a vehicleId; a call without one resolves to the form above.
        /// </summary>
        Task SetUpdatedTrackTireInspectionData(UpSyncModel upSyncModel, int vehicleId);

        /// <summary>
        /// Odometer and inspection responses arrive as separate response models, so each needs its
        /// own handler.
        /// </summary>
        Task DoProcessOdometerUpSyncResponse(TOdometerReadingSyncResponseModel odometerSyncResponseModel);

        Task DoProcessTestTrackedTireInspectionUpSyncResponse(TTrackedTireInspectionSyncResponseModel inspectionSyncResponseModel);

        Task<TestOdometerReading> GetLatestTestOdometerreadingByVehicleId(int vehicleId, int testInstructionID);

        Task<List<TestOdometerReading>> GetTestOdometerReadingsByVehicleId(int vehicleId, int testInstructionID);

        /// <summary>
        /// Deletes by inspection id, unlike the child Delete members above, which take the parent
        /// id.
        /// </summary>
        Task DeleteLocalTestTrackedTireInspectionById(int id);
        Task<bool> IsOdometerSyncUpRequiredByVehicleIdAsync(int vehicleId);

        /// <summary>
        /// The two overloads differ only by model type, so the argument's compile-time type picks
        /// which runs.
        /// </summary>
        Task ProcessUpSyncFailed(TOdometerReadingSyncModel odometerReadingSyncModel);
        Task ProcessUpSyncFailed(TTrackedTireInspectionSyncModel trackedTireInspectionSyncModel);
    }
}
