/*
 * Downloads test-instruction data and uploads inspections, odometer readings and photos through
 * the TestInstruction API route. The constructor sets clientBaseUrl to the configured API URL plus
 * "/api/TestInstruction/". Each method builds only a relative endpoint path, often with a
 * testInstructionId query, and passes it to an inherited helper. DownloadItems returns lists,
 * DownloadItem is not used here, UploadItems posts an object and reads a typed reply, UploadPhoto
 * sends a stream, and DownloadPhoto returns raw bytes. The class declares no fields, so each call
 * depends only on its arguments and the inherited state.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    public class TestInstructionHttpRepository : HttpRepositoryBase, ITestInstructionHttpRepository
    {
        public TestInstructionHttpRepository(IHttpClient httpClient) : base(httpClient)
        {
            // An ApiUrl of X yields X/api/TestInstruction/, ending in a slash because the relative
            // paths below have no leading one.
            clientBaseUrl = string.Format(
                CultureInfo.InvariantCulture,
                "{0}/api/TestInstruction/",
                ApplicationContext.ApiUrl);
        }

        /// <summary>
        /// Sends no user or filter parameter, so the endpoint path alone selects the data.
        /// </summary>
        public async Task<List<TestInstruction>> DownloadUsersAllTestIinstructionsAsync()
        {
            var apiPath = "GetAllTestInstructionModel";
            return await DownloadItems<TestInstruction>(apiPath);
        }

        public async Task<List<TestInstructionAssignedTo>> DownloadUsersAllTestIinstructionAssignedToAsync()
        {
            var apiPath = "GetTestInstructionAssignedToForUser";
            return await DownloadItems<TestInstructionAssignedTo>(apiPath);
        }

        /// <summary>
        /// With testInstructionId 12 and companyId C1 the path is
        /// GetTestInstructionFitmentsByCompany?testInstructionId=12&amp;companyId=C1. companyId is
        /// inserted as given, so it must already be safe for a query string.
        /// </summary>
        public async Task<List<TestInstructionFitment>> DownloadUsersAllTestIinstructionFitmentsAsync(int testInstructionId, string companyId)
        {
            var apiPath = string.Format("GetTestInstructionFitmentsByCompany?testInstructionId={0}&companyId={1}", testInstructionId, companyId);
            return await DownloadItems<TestInstructionFitment>(apiPath);
        }

        /// <summary>
        /// The fleet, depot, vehicle and layout downloads below all send the same testInstructionId
        /// query and differ only in endpoint and element type.
        /// </summary>
        public async Task<List<Fleet>> DownloadAllFleetsByTestIinstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetFleetsByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<Fleet>(apiPath);
        }

        public async Task<List<Depot>> DownloadAllDepotsByTestIinstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetFleetDepotsByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<Depot>(apiPath);
        }

        public async Task<List<Vehicle>> DownloadAllVehiclesByTestIinstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetFleetIndividualVehiclesByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<Vehicle>(apiPath);
        }

        public async Task<List<FleetVehicleLayout>> DownloadAllFleetVehicleLayoutsByTestInstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetFleetVehicleLayoutsByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<FleetVehicleLayout>(apiPath);
        }

        /// <summary>
        /// Returns the ViewTestTrackedTire type. Like the tracked-tire downloads after it, it
        /// filters on testInstructionId alone.
        /// </summary>
        public async Task<List<ViewTestTrackedTire>> DownloadAllTestTrackedTiresByTestInstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetTestTrackedTiresByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<ViewTestTrackedTire>(apiPath);
        }

        public async Task<List<TestTrackedTiresRTD>> DownloadTestTrackedTiresRTDByTestInstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetTestTrackedTiresRTDByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<TestTrackedTiresRTD>(apiPath);
        }

        public async Task<List<TestTrackedTireInspection>> DownloadTestTrackedTireInspectionByTestInstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetTestTrackedTireInspectionByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<TestTrackedTireInspection>(apiPath);
        }


        /// <summary>
        /// The HT, RTD, Damage, IW and CM inspection downloads differ only in the letters after
        /// Inspection, in both the endpoint and the element type. Keep the two matched when adding
        /// another.
        /// </summary>
        public async Task<List<TestTrackedTireInspectionHT>> DownloadTestTrackedTireInspectionHTByTestInstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetTestTrackedTireInspectionHTByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<TestTrackedTireInspectionHT>(apiPath);
        }


        public async Task<List<TestTrackedTireInspectionRTD>> DownloadTestTrackedTireInspectionRTDByTestInstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetTestTrackedTireInspectionRTDByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<TestTrackedTireInspectionRTD>(apiPath);
        }


        public async Task<List<TestTrackedTireInspectionDamage>> DownloadTestTrackedTireInspectionDamageByTestInstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetTestTrackedTireInspectionDamageByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<TestTrackedTireInspectionDamage>(apiPath);
        }


        public async Task<List<TestTrackedTireInspectionIW>> DownloadTestTrackedTireInspectionIWByTestInstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetTestTrackedTireInspectionIWByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<TestTrackedTireInspectionIW>(apiPath);
        }


        public async Task<List<TestTrackedTireInspectionCM>> DownloadTestTrackedTireInspectionCMByTestInstructionIdAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetTestTrackedTireInspectionCMByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<TestTrackedTireInspectionCM>(apiPath);
        }

        /// <summary>
        /// Only testInstructionId is sent. No vehicle id is part of the request, so any filtering
        /// by vehicle must be done on the returned list.
        /// </summary>
        public async Task<List<TestOdometerReading>> DownloadTestOdometerReadingsByTestInstructionIdAndIndividualVehicleId(int testInstructionId)
        {
            var apiPath = string.Format("GetTestOdometerReadingsByTestInstructionId?testInstructionId={0}", testInstructionId);
            return await DownloadItems<TestOdometerReading>(apiPath);
        }

        /// <summary>
        /// The three custom measurement downloads take no arguments and fetch full lists that are
        /// not scoped to a test instruction.
        /// </summary>
        public async Task<List<CustomMeasurementType>> DownloadAllCustomMeasurementTypes()
        {
            var apiPath = "GetAllCustomMeasurementTypes";
            return await DownloadItems<CustomMeasurementType>(apiPath);
        }

        public async Task<List<CustomMeasurementTypeLanguage>> DownloadAllCustomMeasurementTypeLanguages()
        {
            var apiPath = "GetAllCustomMeasurementTypeLanguages";
            return await DownloadItems<CustomMeasurementTypeLanguage>(apiPath);
        }


        public async Task<List<TestInstructionCustomMeasurement>> DownloadAllTestInstructionCustomMeasurements()
        {
            var apiPath = "GetAllTestInstructionCustomMeasurements";
            return await DownloadItems<TestInstructionCustomMeasurement>(apiPath);
        }

        /// <summary>
        /// The local variable holds the same reference as the argument, not a copy. The reply is
        /// read as a single Result.
        /// </summary>
        public async Task<Result> SaveTestTrackedTireInspection(TestTrackedTireInspection testTrackedTireInspection)
        {
            var apiPath = "SaveNewTestTrackedTireInspection";
            var newTestTrackedTireInspection = testTrackedTireInspection;
            var result = await UploadItems<TestTrackedTireInspection, Result>(newTestTrackedTireInspection, apiPath);
            return result;
        }

        public async Task<Result> SaveTestOdometerReading(TestOdometerReading testOdometerReading)
        {
            var apiPath = "AddNewTestOdometerReading";
            var newTestOdometerReading = testOdometerReading;
            var result = await UploadItems<TestOdometerReading, Result>(newTestOdometerReading, apiPath);
            return result;
        }

        /// <summary>
        /// Sends the whole photo list in one request and reads a list of Result back. The list
        /// overload of the metadata update below sends the same list type but reads a single
        /// Result.
        /// </summary>
        public async Task<List<Result>> UploadTestTrackedTireInspectionPhotos(List<TestTrackedTireInspectionPhoto> photos)
        {
            var apiPath = "UploadTestTrackedTireInspectionPhotos";
            var result = await UploadItems<List<TestTrackedTireInspectionPhoto>, List<Result>>(photos, apiPath);
            return result;
        }

        public async Task<Result> UpdateMetaDataForTestTrackedTireInspectionPhoto(List<TestTrackedTireInspectionPhoto> photos)
        {
            var apiPath = "UpdateMetaDataForTestTrackedTireInspectionPhoto";
            var result = await UploadItems<List<TestTrackedTireInspectionPhoto>, Result>(photos, apiPath);
            return result;
        }

        /// <summary>
        /// This overload posts one TestTrackedTireInspectionPhotoUpload to a separate endpoint
        /// ending in Upload, so the overload the caller picks decides the server route.
        /// </summary>
        public async Task<Result> UpdateMetaDataForTestTrackedTireInspectionPhoto(TestTrackedTireInspectionPhotoUpload photoUpload)
        {
            var apiPath = "UpdateMetaDataForTestTrackedTireInspectionPhotoUpload";
            var result = await UploadItems<TestTrackedTireInspectionPhotoUpload, Result>(photoUpload, apiPath);
            return result;
        }

        /// <summary>
        /// Sends the stream as a part named TestTrackedTireInspectionPhoto, with the photo id as a
        /// text field named TestTrackedInspectionPhotoId. For example, id 57 becomes the string 57
        /// through ToString. No extra parameters are passed, and the bool comes straight from
        /// UploadPhoto.
        /// </summary>
        public async Task<bool> UploadTestTrackedTireInspectionPhotoAsync(int testTrackedInspectionPhotoId, string filename, Stream fileStream)
        {
            var apiPath = "UploadTestTrackedTireInspectionPhotoOnly";
            var photo = new PhotoUpload
            {
                Stream = fileStream,
                PhotoFileName = filename,
                StreamName = "TestTrackedTireInspectionPhoto",
                Parameter = new System.Collections.Generic.KeyValuePair<string, string>("TestTrackedInspectionPhotoId", testTrackedInspectionPhotoId.ToString())
            };
            return await UploadPhoto(photo, apiPath, null);
        }

        /// <summary>
        /// The photo identifier is interpolated into the query unescaped, so it must already be
        /// safe for a query string. The bytes are returned from DownloadPhoto as they are.
        /// </summary>
        public async Task<byte[]> DownloadTestTrackedTireInspectionPhotoAsync(string testTrackedTireInspectionPhoto)
        {
            var apiPath = $"GetTestTrackedTireInspectionPhoto?testTrackedTireInspectionPhoto={testTrackedTireInspectionPhoto}";
            var result = await DownloadPhoto(apiPath);
            return result;
        }

        /// <summary>
        /// Fetches photo records as a list. Image bytes come only from the single-photo download
        /// above.
        /// </summary>
        public async Task<List<TestTrackedTireInspectionPhoto>> DownloadTestTrackedTireInspectionPhotosAsync(int testInstructionId)
        {
            var apiPath = string.Format("GetTestTrackedTireInspectionPhotoByTestInstruction?testInstructionId={0}", testInstructionId);
            return await DownloadItems<TestTrackedTireInspectionPhoto>(apiPath);
        }
    }
}
