/*
 * Declares the asynchronous contract for fetching test-instruction data and sending back
 * inspection results, odometer readings and photos. Most download members take a test instruction
 * id and return a list of one model type, so calling them with the same id gathers the records
 * tied to one instruction. The two user-wide downloads and the three custom-measurement downloads
 * take no id. Upload members report their outcome through the returned Result, list of Result, or
 * bool. Photo records, photo metadata and photo bytes each travel through separate members.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;
using System.IO;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    public interface ITestInstructionHttpRepository
    {
        Task<List<TestInstruction>> DownloadUsersAllTestIinstructionsAsync();
        Task<List<TestInstructionAssignedTo>> DownloadUsersAllTestIinstructionAssignedToAsync();
        /// <summary>
        /// Unlike the other per-instruction downloads, this one also takes a company id, passed as
        /// a string while the instruction id is an int.
        /// </summary>
        Task<List<TestInstructionFitment>> DownloadUsersAllTestIinstructionFitmentsAsync(int testInstructionId, string companyId);
        Task<List<Fleet>> DownloadAllFleetsByTestIinstructionIdAsync(int testInstructionId);
        Task<List<FleetVehicleLayout>> DownloadAllFleetVehicleLayoutsByTestInstructionIdAsync(int testInstructionId);
        Task<List<Depot>> DownloadAllDepotsByTestIinstructionIdAsync(int testInstructionId);
        Task<List<Vehicle>> DownloadAllVehiclesByTestIinstructionIdAsync(int testInstructionId);
        Task<List<ViewTestTrackedTire>> DownloadAllTestTrackedTiresByTestInstructionIdAsync(int testInstructionId);
        Task<List<TestTrackedTiresRTD>> DownloadTestTrackedTiresRTDByTestInstructionIdAsync(int testInstructionId);
        Task<List<TestTrackedTireInspection>> DownloadTestTrackedTireInspectionByTestInstructionIdAsync(int testInstructionId);
        Task<List<TestTrackedTireInspectionHT>> DownloadTestTrackedTireInspectionHTByTestInstructionIdAsync(int testInstructionId);
        Task<List<TestTrackedTireInspectionRTD>> DownloadTestTrackedTireInspectionRTDByTestInstructionIdAsync(int testInstructionId);
        Task<List<TestTrackedTireInspectionDamage>> DownloadTestTrackedTireInspectionDamageByTestInstructionIdAsync(int testInstructionId);
        Task<List<TestTrackedTireInspectionCM>> DownloadTestTrackedTireInspectionCMByTestInstructionIdAsync(int testInstructionId);
        Task<List<TestTrackedTireInspectionIW>> DownloadTestTrackedTireInspectionIWByTestInstructionIdAsync(int testInstructionId);
        /// <summary>
        /// Despite the vehicle named in it, the only parameter is the test instruction id.
        /// </summary>
        Task<List<TestOdometerReading>> DownloadTestOdometerReadingsByTestInstructionIdAndIndividualVehicleId(int testInstructionId);
        Task<Result> SaveTestTrackedTireInspection(TestTrackedTireInspection testTrackedTireInspection);
        Task<Result> SaveTestOdometerReading(TestOdometerReading testOdometerReading);
        /// <summary>
        /// Takes photo records, not file content; the bytes for a photo go through
        /// UploadTestTrackedTireInspectionPhotoAsync, which pairs a photo id with a file name and a
        /// stream.
        /// </summary>
        Task<List<Result>> UploadTestTrackedTireInspectionPhotos(List<TestTrackedTireInspectionPhoto> photos);
        Task<bool> UploadTestTrackedTireInspectionPhotoAsync(int testTrackedInspectionPhotoId, string filename, Stream fileStream);
        /// <summary>
        /// Overloaded further down: this form takes a list of photo records, the other takes a
        /// single TestTrackedTireInspectionPhotoUpload, and both return one Result.
        /// </summary>
        Task<Result> UpdateMetaDataForTestTrackedTireInspectionPhoto(List<TestTrackedTireInspectionPhoto> photos);
        Task<List<CustomMeasurementType>> DownloadAllCustomMeasurementTypes();
        Task<List<CustomMeasurementTypeLanguage>> DownloadAllCustomMeasurementTypeLanguages();
        Task<List<TestInstructionCustomMeasurement>> DownloadAllTestInstructionCustomMeasurements();
        /// <summary>
        /// Keys on a string rather than an id and returns raw bytes, whereas
        /// DownloadTestTrackedTireInspectionPhotosAsync returns the photo records for a whole
        /// instruction.
        /// </summary>
        Task<byte[]> DownloadTestTrackedTireInspectionPhotoAsync(string testTrackedTireInspectionPhoto);
        Task<List<TestTrackedTireInspectionPhoto>> DownloadTestTrackedTireInspectionPhotosAsync(int testInstructionId);
        Task<Result> UpdateMetaDataForTestTrackedTireInspectionPhoto(TestTrackedTireInspectionPhotoUpload photoUpload);
    }
}
