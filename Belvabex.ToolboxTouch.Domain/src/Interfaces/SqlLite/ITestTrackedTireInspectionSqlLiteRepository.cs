/*
 * Declares local SQLite storage for test-tracked tire inspections and their child RTD, HT, damage,
 * IW, CM and photo records. It also covers odometer readings, tracked-tire views and custom
 * measurement types with their languages. Every member returns a Task. Child records are saved in
 * bulk as lists, and each of the six child kinds has a delete taking the parent inspection id, so
 * a caller can clear an inspection's children before saving a new list. The IsSyncUpRequired and
 * GetUpdated methods come in an all-record form and a per-vehicle form.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface ITestTrackedTireInspectionSqlLiteRepository
    {
        Task SaveTestTrackedTireInspection(TestTrackedTireInspection testTrackedTireInspection);
        Task SaveAllTestTrackedTiresRTD(List<TestTrackedTiresRTD> testTrackedTiresRTDs);
        Task SaveAllViewTestTrackedTires(List<ViewTestTrackedTire> viewTestTrackedTires);
        Task<ViewTestTrackedTire> GetViewTestTrackedTiresById(int Id);
        Task<TestTrackedTiresRTD> GetTestTrackedTiresRTDByTrackedTireId(int trackedTireId);
        /// <summary>
        /// Filters by country, test instruction and vehicle together, and returns
        /// TestTrackedTireInspectionInfo rather than full inspection entities.
        /// </summary>
        Task<List<TestTrackedTireInspectionInfo>> GetTestTrackedTireInspectionInfo(int countryId, int testInstructionId, int vehicleId);
        Task<TestTrackedTireInspection> GetTestTrackedTireInspection(int testTrackedTireInspectionId);
        /// <summary>
        /// Takes a fleet id as well as the test instruction id.
        /// </summary>
        Task<List<ViewTestTrackedTire>> GetViewTestTrackedTiresByTestInstructionId(int testInstructionId, int fleetId);
        Task SaveAllTestTrackedTireInspections(List<TestTrackedTireInspection> testTrackedTireInspections);
        Task SaveAllTestTrackedTireInspectionsRTD(List<TestTrackedTireInspectionRTD> testTrackedTireInspectionsRTD);
        Task SaveAllTestTrackedTireInspectionsHT(List<TestTrackedTireInspectionHT> testTrackedTireInspectionsHT);
        Task SaveAllTestTrackedTireInspectionsDamage(List<TestTrackedTireInspectionDamage> testTrackedTireInspectionDamages);
        Task SaveAllTestTrackedTireInspectionsIW(List<TestTrackedTireInspectionIW> testTrackedTireInspectionIWs);
        Task SaveAllTestOdometerReadings(List<TestOdometerReading> testOdometerReadings);
        /// <summary>
        /// This form and GetTestOdometerReadingsByVehicleId take only a vehicle id. Overloads near
        /// the end add a test instruction id.
        /// </summary>
        Task<TestOdometerReading> GetLatestTestOdometerreadingByVehicleId(int vehicleId);
        Task<List<TestOdometerReading>> GetTestOdometerReadingsByVehicleId(int vehicleId);
        /// <summary>
        /// Returns a list for a vehicle and odometer id. An overload near the end takes a mounting
        /// position string instead of the odometer id and returns a single inspection.
        /// </summary>
        Task<List<TestTrackedTireInspection>> GetTestTrackedTireInspectionByOdometer(int vehicleId, int odometerId);
        Task<List<TestTrackedTireInspection>> GetTestTrackedTireInspectionByVehicleId(int vehicleId);
        Task<List<TestTrackedTireInspectionRTD>> GetTestTrackedTireInspectionRTDs(int testTrackedTireInspectionId);
        Task<List<TestTrackedTireInspectionHT>> GetTestTrackedTireInspectionHTs(int testTrackedTireInspectionId);
        Task<List<TestTrackedTireInspectionDamage>> GetTestTrackedTireInspectionDamages(int testTrackedTireInspectionId);
        /// <summary>
        /// One of six GetNextNew...IdAsync methods, one each for inspections, odometer readings,
        /// damage, photo, IW and CM records. RTD and HT rows have no such method here.
        /// </summary>
        Task<int> GetNextNewInspectionIdAsync();
        Task<bool> IsSyncUpRequiredAsync();
        Task<bool> IsSyncUpRequiredByVehicleIdAsync(int vehicleId);
        Task<bool> IsOdometerSyncUpRequiredAsync();
        Task<bool> IsOdometerSyncUpRequiredByVehicleIdAsync(int vehicleId);
        Task<List<TestTrackedTireInspection>> GetUpdatedTestTrackedTireInspection();
        Task<List<TestTrackedTireInspection>> GetUpdatedTestTrackedTireInspectionByVehicleIdAsync(int vehicleId);
        /// <summary>
        /// Saves one reading and returns a bool, while the bulk SaveAllTestOdometerReadings returns
        /// a plain Task.
        /// </summary>
        Task<bool> SaveTestOdometerReadings(TestOdometerReading testOdometerReadings);
        Task<int> GetNextNewTestOdometerIdAsync();
        Task<TestOdometerReading> GetTestOdometerreadingById(int id);
        Task<List<TestOdometerReading>> GetUpdatedTestOdometerReading();
        Task<List<TestOdometerReading>> GetUpdatedTestOdometerReadingByVehicleIdAsync(int vehicleId);
        /// <summary>
        /// The Delete...Locally methods take the entity and return an int. DeleteOdometerByIdAsync
        /// and DeleteTestTrackedTireInspectionByIdAsync take an id and return a bool.
        /// DeleteLocalTestTrackedTireInspectionById returns a plain Task.
        /// </summary>
        Task<int> DeleteTestOdometerReadingLocally(TestOdometerReading testOdometerReading);
        Task<int> DeleteTestTrackedTireInspectionLocally(TestTrackedTireInspection testTrackedTireInspection);
        /// <summary>
        /// Paired with GetLocallyCreatedTestTrackedTireInspection, which keys on test instruction
        /// and vehicle instead of vehicle and odometer.
        /// </summary>
        Task<List<TestTrackedTireInspection>> GetLocallyCreatedTestTrackedTireInspectionByOdometer(int vehicleId, int odometerId);
        Task<List<TestTrackedTireInspection>> GetLocallyCreatedTestTrackedTireInspection(int testInstructionId, int vehicleId);
        Task DeleteExistingTestTrackedTireInspectionsHT(int testTrackedTireInspectionId);
        /// <summary>
        /// Takes the parent inspection id like the ...ByInspectionId deletes, despite the shorter
        /// name. The HT delete above works the same way.
        /// </summary>
        Task DeleteExistingTestTrackedTireInspectionsRTD(int testTrackedTireInspectionId);
        Task DeleteExistingTestTrackedTireInspectionsDamageByInspectionId(int testTrackedTireInspectionId);
        Task DeleteExistingTestTrackedTireInspectionsIWByInspectionId(int testTrackedTireInspectionId);
        Task<int> GetNextNewTestTrackedTireInspectionDamageIdAsync();
        /// <summary>
        /// Updates a single ViewTestTrackedTire. SaveViewTestTrackedTires also takes one but
        /// returns a bool, and SaveAllViewTestTrackedTires takes a list.
        /// </summary>
        Task UpdateViewTestTrackedTiresById(ViewTestTrackedTire viewTestTrackedTire);
        Task<List<TestTrackedTireInspectionPhoto>> GetTestTrackedTireInspectionPhotosAsync(int testTrackedTireinspectionId);
        Task DeleteExistingTestTrackedTireInspectionsPhotoByInspectionId(int testTrackedTireInspectionId);
        Task SaveAllTestTrackedTireInspectionsPhoto(List<TestTrackedTireInspectionPhoto> testTrackedTireInspectionPhotos);
        Task<int> GetNextNewTestTrackedTireInspectionPhotoIdAsync();
        Task<bool> SaveViewTestTrackedTires(ViewTestTrackedTire viewTestTrackedTire);
        /// <summary>
        /// Photos can be removed by entity with an int result, by photo id, or all at once by
        /// inspection id.
        /// </summary>
        Task<int> DeleteTestTrackedTireInspectionPhotoLocally(TestTrackedTireInspectionPhoto testTrackedTireInspectionPhoto);
        Task<TestTrackedTireInspectionPhoto> GetTestTrackedTireInspectionPhotosByIdAsync(int testTrackedTireinspectionPhotoId);
        Task DeleteExistingTestTrackedTireInspectionsPhotoById(int testTrackedTireInspectionPhotoId);
        Task<List<TestTrackedTireInspectionIW>> GetTestTrackedTireInspectionIWs(int testTrackedTireInspectionId);
        Task<int> GetNextNewTestTrackedTireInspectionIWIdAsync();
        /// <summary>
        /// Takes a language code alongside the test instruction id. The types, their language rows
        /// and the test instruction links are each saved by a separate SaveAll method below.
        /// </summary>
        Task<List<CustomMeasurementType>> GetCustomMeasurementTypeByTestInstructionId(int testInstructionId, string languageCode);
        Task SaveAllTestInstructionCustomMeasurements(List<TestInstructionCustomMeasurement> testInstructionCustomMeasurement);
        Task SaveAllCustomMeasurementTypeLanguages(List<CustomMeasurementTypeLanguage> customMeasurementTypeLanguages);
        Task SaveAllCustomMeasurementTypes(List<CustomMeasurementType> customMeasurementTypes);
        Task<int> GetNextNewTestTrackedTireInspectionCMIdAsync();
        Task DeleteExistingTestTrackedTireInspectionsCMByInspectionId(int testTrackedTireInspectionId);
        Task<TestInstructionCustomMeasurement> GetTestInstructionCustomMeasurementById(int testInstructionCustomMeasurementId);
        Task<List<TestTrackedTireInspectionCM>> GetTestTrackedTireInspectionCMs(int testTrackedTireInspectionId);
        Task SaveAllTestTrackedTireInspectionsCM(List<TestTrackedTireInspectionCM> testTrackedTireInspectionCMs);
        Task<bool> DeleteOdometerByIdAsync(int odometerId);
        Task<bool> DeleteTestTrackedTireInspectionByIdAsync(int inspectionId);
        /// <summary>
        /// Overloads of the vehicle-only odometer lookups above that also take a test instruction
        /// id.
        /// </summary>
        Task<TestOdometerReading> GetLatestTestOdometerreadingByVehicleId(int vehicleId, int testInstructionID);
        Task<List<TestOdometerReading>> GetTestOdometerReadingsByVehicleId(int vehicleId, int testInstructionID);
        Task DeleteLocalTestTrackedTireInspectionById(int id);

        Task<TestTrackedTireInspection> GetTestTrackedTireInspectionByOdometer(int vehicleId, string mountingPos);
        /// <summary>
        /// Inserts or updates a single photo, unlike SaveAllTestTrackedTireInspectionsPhoto, which
        /// takes a list.
        /// </summary>
        Task InsertOrUpdateTestTireInspectionPhoto(TestTrackedTireInspectionPhoto testTrackedTireInspectionPhoto);
    }
}
