/*
 * Keeps a local SQLite store of test tracked tire inspections in step with a server reached
 * through an HTTP repository. The store holds each inspection's child lists (RTD, HT, IW, CM and
 * damage rows), its photos and the test odometer readings. Download methods fetch server rows for
 * one test instruction and save them locally, some after stamping a fresh GUID into IdTemp. Upload
 * runs one of two ways. DoOdometerSyncUpAsync and DoSyncUpAsync send changed rows one at a time
 * and then re-key local rows to the ids the server returns. The SetUpdated* methods instead pack
 * changed rows into an UpSyncModel, the DoProcess*UpSyncResponse methods apply the batched
 * answers, and ProcessUpSyncFailed rolls a failed batch back. Odometer ids have to be re-keyed
 * before or alongside inspections, because inspections and photos refer to readings by id and are
 * re-pointed when a reading gets its server id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using PCLStorage;

namespace Belvabex.ToolboxTouch.Services
{
    public class TestTrackedTireInspectionService : ITestTrackedTireInspectionService
    {
        /// <summary>
        /// The test instruction HTTP repository
        /// </summary>
        private readonly ITestInstructionHttpRepository testInstructionHttpRepository;

        /// <summary>
        /// The SQL lite repository
        /// </summary>
        private readonly ITestTrackedTireInspectionSqlLiteRepository sqlLiteRepository;

        /// <summary>
        /// The account SQL lite repository
        /// </summary>
        private readonly IAccountSqlLiteRepository accountSqlLiteRepository;

        /// <summary>
        /// Read only by the ProcessUpSyncFailed overload that takes a TMSensorSyncModel, where
        /// sensor and position-mapping rows are rolled back after a failed batch upload.
        /// </summary>
        private readonly ITirematicsSqlLiteRepository tirematicsSqlLiteRepository;

        /// <summary>
        /// Platform service
        /// </summary>
        private readonly IPlatformService platformServcies;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestTrackedTireInspectionService"/> class.
        /// </summary>
        /// <param name="_platformServcies">The platform servcies.</param>
        /// <param name="_testInstructionHttpRepository">The test instruction HTTP repository.</param>
        /// <param name="_sqlLiteRepository">The SQL lite repository.</param>
        public TestTrackedTireInspectionService(IPlatformService _platformServcies, ITestInstructionHttpRepository _testInstructionHttpRepository, ITestTrackedTireInspectionSqlLiteRepository _sqlLiteRepository, IAccountSqlLiteRepository _accountSqlLiteRepository, ITirematicsSqlLiteRepository tirematicsSqlLiteRepository)
        {
            // Stores the five collaborators without checks. The HTTP repository serves every
            // download and upload, and the account repository is read only by the inspection RTD
            // download. The platform service is used only for the network check and photo saving
            // in DownloadTestTrackedTireInspectionPhotoAsync.
            testInstructionHttpRepository = _testInstructionHttpRepository;
            sqlLiteRepository = _sqlLiteRepository;
            accountSqlLiteRepository = _accountSqlLiteRepository;
            // The explicit this qualifier is required here because this parameter, unlike the
            // others, has exactly the same name as the field it fills.
            this.tirematicsSqlLiteRepository = tirematicsSqlLiteRepository;
            platformServcies = _platformServcies;
        }

        /// <summary>
        /// Gets the test tracked tire inspection.
        /// </summary>
        /// <param name="testTrackedTireInspectionId">The test tracked tire inspection identifier.</param>
        /// <returns></returns>
        public async Task<TestTrackedTireInspection> GetTestTrackedTireInspection(int testTrackedTireInspectionId)
        {
            // Reads only the local store; nothing here touches the network, so the result reflects
            // the last download, local edit or sync re-keying of that id.
            return await sqlLiteRepository.GetTestTrackedTireInspection(testTrackedTireInspectionId);
        }

        /// <summary>
        /// Saves the test tracked tire inspection.
        /// </summary>
        /// <param name="testTrackedTireInspection">The test tracked tire inspection.</param>
        /// <returns></returns>
        public async Task SaveTestTrackedTireInspection(TestTrackedTireInspection testTrackedTireInspection)
        {
            // The same repository call is used by DoSyncUpAsync and the response handlers after
            // they replace a local id with the server id, so the Id carried by the object at the
            // time of the call matters.
            await sqlLiteRepository.SaveTestTrackedTireInspection(testTrackedTireInspection);
        }

        /// <summary>
        /// Saves the test tracked tire inspection RTDs.
        /// </summary>
        /// <param name="testTrackedTireInspectionRTDs">The test tracked tire inspection RTDs.</param>
        /// <returns></returns>
        public async Task SaveTestTrackedTireInspectionRTDs(List<TestTrackedTireInspectionRTD> testTrackedTireInspectionRTDs)
        {
            // The whole list goes to the store in one call; this is the same call the RTD download
            // uses after stamping IdTemp and the sync paths use after re-pointing rows to a server
            // inspection id.
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsRTD(testTrackedTireInspectionRTDs);
        }

        /// <summary>
        /// Hands the whole damage list to the local store in one call. The same repository call
        /// stores downloaded damage rows and re-keyed rows after either sync path, so rows passed
        /// here should already carry the inspection id they belong to.
        /// </summary>
        public async Task SaveTestTrackedTireInspectionDamages(List<TestTrackedTireInspectionDamage> testTrackedTireInspectionDamagess)
        {
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsDamage(testTrackedTireInspectionDamagess);
        }


        /// <summary>
        /// Saves the test tracked tire inspection H ts.
        /// </summary>
        /// <param name="testTrackedTireInspectionHTs">The test tracked tire inspection HTs.</param>
        /// <returns></returns>
        public async Task SaveTestTrackedTireInspectionHTs(List<TestTrackedTireInspectionHT> testTrackedTireInspectionHTs)
        {
            // HT rows saved here are not given an IdTemp, unlike HT rows that arrive through the
            // download or the upload response, which get a new GUID before this same repository
            // call.
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsHT(testTrackedTireInspectionHTs);
        }

        /// <summary>
        /// Saves the test tracked tire inspection IWS.
        /// </summary>
        /// <param name="testTrackedTireInspectionIws">The test tracked tire inspection iws.</param>
        /// <returns></returns>
        public async Task SaveTestTrackedTireInspectionIWs(List<TestTrackedTireInspectionIW> testTrackedTireInspectionIws)
        {
            // IW rows are saved as passed; no field is filled in on the way through.
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsIW(testTrackedTireInspectionIws);
        }

        /// <summary>
        /// Saves the test tracked tire inspection CMS.
        /// </summary>
        /// <param name="testTrackedTireInspectionCMs">The test tracked tire inspection CMS.</param>
        /// <returns></returns>
        public async Task SaveTestTrackedTireInspectionCMs(List<TestTrackedTireInspectionCM> testTrackedTireInspectionCMs)
        {
            // CM rows are stored as passed; their TestTrackedTireInspectionId must already point
            // at the owning inspection, since the reads below look them up by that id.
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsCM(testTrackedTireInspectionCMs);
        }

        /// <summary>
        /// Saves the test tracked tire inspection photos.
        /// </summary>
        /// <param name="testTrackedTireInspectionPhotos">The test tracked tire inspection photos.</param>
        /// <returns></returns>
        public async Task SaveTestTrackedTireInspectionPhotos(List<TestTrackedTireInspectionPhoto> testTrackedTireInspectionPhotos)
        {
            // Saves photo rows only; image bytes are sent to the server separately by
            // UploadTestTrackedTireInspectionPhotoOnlyAsync during sync.
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsPhoto(testTrackedTireInspectionPhotos);
        }

        /// <summary>
        /// Downloads the test tracked tire RTD by test instruction.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task DownloadTestTrackedTireRTDByTestInstruction(int testInstructionId)
        {
            // Fetches every test tracked tire RTD row the server holds for this instruction in one
            // call.
            List<TestTrackedTiresRTD> trestTrackedTireRTDList = await testInstructionHttpRepository.DownloadTestTrackedTiresRTDByTestInstructionIdAsync(testInstructionId);
            foreach (TestTrackedTiresRTD testTrackedTiresRTD in trestTrackedTireRTDList)
            {
                // Each downloaded row gets its own new GUID string in IdTemp before storage; with
                // an empty list nothing is stamped and an empty list is saved.
                testTrackedTiresRTD.IdTemp = Guid.NewGuid().ToString();
            }

            await sqlLiteRepository.SaveAllTestTrackedTiresRTD(trestTrackedTireRTDList);
        }

        /// <summary>
        /// Downloads the test tracked tires by test instruction.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task DownloadTestTrackedTiresByTestInstruction(int testInstructionId)
        {
            // Tire view rows are stored exactly as downloaded, with no IdTemp step, unlike the RTD
            // download above.
            List<ViewTestTrackedTire> viewTestTrackedTireList = await testInstructionHttpRepository.DownloadAllTestTrackedTiresByTestInstructionIdAsync(testInstructionId);
            await sqlLiteRepository.SaveAllViewTestTrackedTires(viewTestTrackedTireList);
        }

        /// <summary>
        /// Gets the view test tracked tires by test instruction identifier.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task<List<ViewTestTrackedTire>> GetViewTestTrackedTiresByTestInstructionId(int testInstructionId, int fleetId)
        {
            // Filters the stored tire views by both instruction and fleet, while the matching
            // download stores rows for the instruction alone, so the fleet filter applies only on
            // read.
            return await sqlLiteRepository.GetViewTestTrackedTiresByTestInstructionId(testInstructionId, fleetId);
        }

        /// <summary>
        /// Also called by DoSyncUpAsync and both SetUpdatedTrackTireInspectionData overloads to
        /// attach the tire view to Status 2 inspections before they are sent.
        /// </summary>
        public async Task<ViewTestTrackedTire> GetViewTestTrackedTiresById(int Id)
        {
            return await sqlLiteRepository.GetViewTestTrackedTiresById(Id);
        }

        public async Task UpdateViewTestTrackedTiresById(ViewTestTrackedTire viewTestTrackedTire)
        {
            // Writes the passed view back to the local store; the server is not contacted.
            await sqlLiteRepository.UpdateViewTestTrackedTiresById(viewTestTrackedTire);
        }

        public async Task<TestTrackedTiresRTD> GetTestTrackedTiresRTDByTrackedTireId(int Id)
        {
            // Looks up a stored RTD row by the tracked tire id rather than by its own id.
            return await sqlLiteRepository.GetTestTrackedTiresRTDByTrackedTireId(Id);
        }

        /// <summary>
        /// Downloads the test tracked tire inspection by test instruction identifier asynchronous.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task DownloadTestTrackedTireInspectionByTestInstructionIdAsync(int testInstructionId)
        {
            // Inspections are saved as returned. Their RTD, HT, damage, IW, CM and photo rows come
            // from the separate download methods below, so a full refresh for an instruction needs
            // each of them called.
            List<TestTrackedTireInspection> testTrackedTireInspections = await testInstructionHttpRepository.DownloadTestTrackedTireInspectionByTestInstructionIdAsync(testInstructionId);
            await sqlLiteRepository.SaveAllTestTrackedTireInspections(testTrackedTireInspections);
        }

        /// <summary>
        /// Downloads the test tracked tire inspection ht by test instruction identifier asynchronous.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task DownloadTestTrackedTireInspectionHTByTestInstructionIdAsync(int testInstructionId)
        {
            List<TestTrackedTireInspectionHT> testTrackedTireInspectionHTs = await testInstructionHttpRepository.DownloadTestTrackedTireInspectionHTByTestInstructionIdAsync(testInstructionId);

            foreach (TestTrackedTireInspectionHT testTrackedTireInspectionHT in testTrackedTireInspectionHTs)
            {
                // HT rows are stamped with a fresh IdTemp the same way as RTD rows, one new GUID
                // per row.
                testTrackedTireInspectionHT.IdTemp = Guid.NewGuid().ToString();
            }

            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsHT(testTrackedTireInspectionHTs);
        }

        /// <summary>
        /// Downloads all tracked tire expection photos related to the test instruction
        /// </summary>
        /// <param name="testInstructionId"></param>
        /// <returns></returns>
        public async Task DownloadTestTrackedTireInspectionPhotosByTestInstruction(int testInstructionId)
        {
            // Stores photo rows only; the image bytes are fetched one at a time by
            // DownloadTestTrackedTireInspectionPhotoAsync.
            List<TestTrackedTireInspectionPhoto> photos = await testInstructionHttpRepository.DownloadTestTrackedTireInspectionPhotosAsync(testInstructionId);
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsPhoto(photos);
        }

        /// <summary>
        /// Downloads the test tracked tire inspection damage by test instruction identifier asynchronous.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task DownloadTestTrackedTireInspectionDamageByTestInstructionIdAsync(int testInstructionId)
        {
            // Damage rows are saved unchanged, with no IdTemp stamping; only RTD and HT rows get
            // one on download and in the upload response handling.
            List<TestTrackedTireInspectionDamage> testTrackedTireInspectionDamages = await testInstructionHttpRepository.DownloadTestTrackedTireInspectionDamageByTestInstructionIdAsync(testInstructionId);
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsDamage(testTrackedTireInspectionDamages);
        }

        /// <summary>
        /// Downloads the test tracked tire inspection iw by test instruction identifier asynchronous.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task DownloadTestTrackedTireInspectionIWByTestInstructionIdAsync(int testInstructionId)
        {
            // IW rows are saved as the server returns them.
            List<TestTrackedTireInspectionIW> testTrackedTireInspectionIWs = await testInstructionHttpRepository.DownloadTestTrackedTireInspectionIWByTestInstructionIdAsync(testInstructionId);
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsIW(testTrackedTireInspectionIWs);
        }

        /// <summary>
        /// Downloads the test tracked tire inspection cm by test instruction identifier asynchronous.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task DownloadTestTrackedTireInspectionCMByTestInstructionIdAsync(int testInstructionId)
        {
            // CM rows are saved as the server returns them.
            List<TestTrackedTireInspectionCM> testTrackedTireInspectionCMs = await testInstructionHttpRepository.DownloadTestTrackedTireInspectionCMByTestInstructionIdAsync(testInstructionId);            
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsCM(testTrackedTireInspectionCMs);
        }

        /// <summary>
        /// Downloads the test tracked tire inspection rtd by test instruction identifier asynchronous.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task DownloadTestTrackedTireInspectionRTDByTestInstructionIdAsync(int testInstructionId)
        {
            // Fetches the server's inspection RTD rows for the instruction before the local
            // instruction is read, so both must be available for the save to happen.
            List<TestTrackedTireInspectionRTD> testTrackedTireInspectionRTDs = await testInstructionHttpRepository.DownloadTestTrackedTireInspectionRTDByTestInstructionIdAsync(testInstructionId);

            // The instruction comes from the local account store, so it must already be stored
            // locally before this download runs.
            TestInstruction testInstruction = await accountSqlLiteRepository.GetTestInstructionByIdAsync(testInstructionId);

            foreach (TestTrackedTireInspectionRTD testTrackedTireInspectionRTD in testTrackedTireInspectionRTDs)
            {
                testTrackedTireInspectionRTD.IdTemp = Guid.NewGuid().ToString();
                // Every row gets the instruction's UOMNumberOfMeasurement whatever the server
                // sent; for example, with a value of 3 each downloaded RTD row is stored with
                // NoOfMeasurements 3.
                testTrackedTireInspectionRTD.NoOfMeasurements = testInstruction.UOMNumberOfMeasurement;
            }

            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsRTD(testTrackedTireInspectionRTDs);
        }

        /// <summary>
        /// Downloads the test odometer readings by test instruction identifier.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task DownloadTestOdometerReadingsByTestInstructionId(int testInstructionId)
        {
            // Only the instruction id is passed; the readings returned are saved as they are.
            List<TestOdometerReading> testOdometerReadings = await testInstructionHttpRepository.DownloadTestOdometerReadingsByTestInstructionIdAndIndividualVehicleId(testInstructionId);
            await sqlLiteRepository.SaveAllTestOdometerReadings(testOdometerReadings);
        }

        /// <summary>
        /// Downloads all CustomMeasurementTypes
        /// </summary>
        /// <returns></returns>
        public async Task DownloadAllCustomMeasurementTypes()
        {
            // Reference data download: not filtered by instruction, so every custom measurement
            // type the server returns is stored.
            List<CustomMeasurementType> customMeasurementType = await testInstructionHttpRepository.DownloadAllCustomMeasurementTypes();
            await sqlLiteRepository.SaveAllCustomMeasurementTypes(customMeasurementType);
        }

        /// <summary>
        /// Downloads all CustomMeasurementTypeLanguages
        /// </summary>
        /// <returns></returns>
        public async Task DownloadAllCustomMeasurementTypeLanguages()
        {
            // Downloads every language row for the custom measurement types, again without an
            // instruction filter.
            List<CustomMeasurementTypeLanguage> customMeasurementTypeLanguages = await testInstructionHttpRepository.DownloadAllCustomMeasurementTypeLanguages();
            await sqlLiteRepository.SaveAllCustomMeasurementTypeLanguages(customMeasurementTypeLanguages);
        }

        /// <summary>
        /// Downloads all test instruction custom measurements
        /// </summary>
        /// <returns></returns>
        public async Task DownloadAllTestInstructionCustomMeasurements()
        {
            // Downloads all instruction-to-custom-measurement links in one call;
            // GetCustomMeasurementTypeByTestInstructionId later reads the stored data by
            // instruction and language code.
            List<TestInstructionCustomMeasurement> testInstructionCustomMeasurement = await testInstructionHttpRepository.DownloadAllTestInstructionCustomMeasurements();
            await sqlLiteRepository.SaveAllTestInstructionCustomMeasurements(testInstructionCustomMeasurement);
        }
        
        /// <summary>
        /// Gets the latest test odometerreading by vehicle identifier.
        /// </summary>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <returns></returns>
        public async Task<TestOdometerReading> GetLatestTestOdometerreadingByVehicleId(int vehicleId)
        {
            // DoSyncUpAsync calls the same repository method directly to choose the odometer
            // reading each uploaded inspection points at.
            return await sqlLiteRepository.GetLatestTestOdometerreadingByVehicleId(vehicleId);
        }

        /// <summary>
        /// Gets the test odometer readings by vehicle identifier.
        /// </summary>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <returns></returns>
        public async Task<List<TestOdometerReading>> GetTestOdometerReadingsByVehicleId(int vehicleId)
        {
            return await sqlLiteRepository.GetTestOdometerReadingsByVehicleId(vehicleId);
        }

        /// <summary>
        /// Gets the test odometerreading by identifier.
        /// </summary>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <returns></returns>
        public async Task<TestOdometerReading> GetTestOdometerreadingById(int vehicleId)
        {
            // The argument is forwarded as the reading's own id, whatever its name says.
            return await sqlLiteRepository.GetTestOdometerreadingById(vehicleId);
        }

        /// <summary>
        /// Gets the test tracked tire inspection by vehicle identifier.
        /// </summary>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <returns></returns>
        public async Task<List<TestTrackedTireInspection>> GetTestTrackedTireInspectionByVehicleId(int vehicleId)
        {
            return await sqlLiteRepository.GetTestTrackedTireInspectionByVehicleId(vehicleId);
        }

        /// <summary>
        /// Gets the test tracked tire inspection by odometer.
        /// </summary>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <param name="odometerId">The odometer identifier.</param>
        /// <returns></returns>
        public async Task<List<TestTrackedTireInspection>> GetTestTrackedTireInspectionByOdometer(int vehicleId, int odometerId)
        {
            // Returns inspections of the vehicle tied to the given odometer reading id, taken from
            // the local store only.
            return await sqlLiteRepository.GetTestTrackedTireInspectionByOdometer(vehicleId, odometerId);
        }

        public async Task<List<TestTrackedTireInspection>> GetLocallyCreatedTestTrackedTireInspectionByOdometer(int vehicleId, int odometerId)
        {
            // UpdateOdometerIdOnTestTrackedTireInspection relies on this query to find inspections
            // that still refer to a reading's local id after that reading got a server id.
            return await sqlLiteRepository.GetLocallyCreatedTestTrackedTireInspectionByOdometer(vehicleId, odometerId);
        }

        /// <summary>
        /// Gets the locally created test tracked tire inspection.
        /// </summary>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <returns></returns>
        public async Task<List<TestTrackedTireInspection>> GetLocallyCreatedTestTrackedTireInspection(int testInstructionId, int vehicleId)
        {
            // Returns only locally created inspections for the instruction and vehicle pair.
            return await sqlLiteRepository.GetLocallyCreatedTestTrackedTireInspection(testInstructionId, vehicleId);
        }

        /// <summary>
        /// Gets the test tracked tire inspection information.
        /// </summary>
        /// <param name="countryId">The country identifier.</param>
        /// <param name="testInstructionId">The test instruction identifier.</param>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <returns></returns>
        public async Task<List<TestTrackedTireInspectionInfo>> GetTestTrackedTireInspectionInfo(int countryId, int testInstructionId, int vehicleId)
        {
            // Country, instruction and vehicle ids are passed straight through to the local query.
            return await sqlLiteRepository.GetTestTrackedTireInspectionInfo(countryId, testInstructionId, vehicleId);
        }

        public async Task<List<TestTrackedTireInspectionRTD>> GetTestTrackedTireInspectionRTDs(int testTrackedTireInspectionId)
        {
            // Both sync paths read a changed inspection's RTD rows through the same repository
            // call to attach them to the inspection before sending.
            return await sqlLiteRepository.GetTestTrackedTireInspectionRTDs(testTrackedTireInspectionId);
        }

        public async Task<List<TestTrackedTireInspectionIW>> GetTestTrackedTireInspectionIWs(int testTrackedTireInspectionId)
        {
            // IW rows for one inspection, read by the inspection's current id, which is the local
            // id until a sync re-keys it.
            return await sqlLiteRepository.GetTestTrackedTireInspectionIWs(testTrackedTireInspectionId);
        }

        public async Task<List<TestTrackedTireInspectionHT>> GetTestTrackedTireInspectionHTs(int testTrackedTireInspectionId)
        {
            // HT rows for one inspection, by the inspection's current id.
            return await sqlLiteRepository.GetTestTrackedTireInspectionHTs(testTrackedTireInspectionId);
        }

        public async Task<List<TestTrackedTireInspectionDamage>> GetTestTrackedTireInspectionDamages(int testTrackedTireInspectionId)
        {
            // Damage rows for one inspection, by the inspection's current id.
            return await sqlLiteRepository.GetTestTrackedTireInspectionDamages(testTrackedTireInspectionId);
        }

        public async Task<List<TestTrackedTireInspectionCM>> GetTestTrackedTireInspectionCMs(int testTrackedTireInspectionId)
        {
            // CM rows for one inspection, by the inspection's current id.
            return await sqlLiteRepository.GetTestTrackedTireInspectionCMs(testTrackedTireInspectionId);
        }

        /// <summary>
        /// Gets the next new test tracked tire inspection identifier asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetNextNewInspectionIdAsync()
        {
            // Supplies the id for a new local inspection; rows created this way are the ones the
            // sync paths later replace with a server id.
            return await sqlLiteRepository.GetNextNewInspectionIdAsync();
        }

        /// <summary>
        /// Determines whether [is synchronize up required asynchronous].
        /// </summary>   
        /// <returns></returns>
        public async Task<bool> IsSyncUpRequiredAsync()
        {
            // Answers from local data only; it checks whether any inspection is waiting to go up.
            return await sqlLiteRepository.IsSyncUpRequiredAsync();
        }

        /// <summary>
        /// Determines whether [is synchronize up required by vehicle identifier asynchronous].
        /// </summary>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <returns></returns>
        public async Task<bool> IsSyncUpRequiredByVehicleIdAsync(int vehicleId)
        {
            // Same check narrowed to one vehicle.
            return await sqlLiteRepository.IsSyncUpRequiredByVehicleIdAsync(vehicleId);
        }

        /// <summary>
        /// Determines whether [is odometer synchronize up required asynchronous].
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsOdometerSyncUpRequiredAsync()
        {
            // Checks for pending odometer readings across all vehicles.
            return await sqlLiteRepository.IsOdometerSyncUpRequiredAsync();
        }

        /// <summary>
        /// Determines whether [is odometer synchronize up required by vehicle identifier asynchronous].
        /// </summary>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <returns></returns>
        public async Task<bool> IsOdometerSyncUpRequiredByVehicleIdAsync(int vehicleId)
        {
            // Checks for pending odometer readings of one vehicle.
            return await sqlLiteRepository.IsOdometerSyncUpRequiredByVehicleIdAsync(vehicleId);
        }


        /// <summary>
        /// Does the odometer synchronize up asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task<Result> DoOdometerSyncUpAsync()
        {

            // Reads every locally changed reading; a null or empty list skips the loop and the
            // method returns an empty Result.
            List<TestOdometerReading> TestOdometerReading = await sqlLiteRepository.GetUpdatedTestOdometerReading();
            if (TestOdometerReading != null && TestOdometerReading.Any())
            {
                foreach (TestOdometerReading testOdometerReading in TestOdometerReading)
                {
                    // Null entries in the list are skipped without stopping the loop.
                    if (testOdometerReading != null)
                    {
                        // Each reading is uploaded on its own; a null result or one with HasError
                        // leaves the local row untouched, so it remains changed for a later run.
                        Result res = await testInstructionHttpRepository.SaveTestOdometerReading(testOdometerReading);
                        if (res != null && !res.HasError)
                        {
                            // The local row is removed before the reading is saved with its new
                            // id. Re-keying happens only when the delete reports at least one row.
                            if (await sqlLiteRepository.DeleteTestOdometerReadingLocally(testOdometerReading) > 0)
                            {
                                // The old id is kept because inspections and photos still refer to
                                // it. For example, local reading 5 answered with server id 1207 is
                                // saved as 1207, and the vehicle's locally created inspections
                                // that point at 5 are moved to 1207.
                                int oldId = testOdometerReading.Id;
                                testOdometerReading.Id = res.Id;
                                // The server's update time replaces the local one on the re-saved
                                // reading.
                                testOdometerReading.LastUpdateDateTime = res.LastUpdatedDateTime;
                                await sqlLiteRepository.SaveTestOdometerReadings(testOdometerReading);

                                await UpdateOdometerIdOnTestTrackedTireInspection(oldId, res.Id, testOdometerReading.IndividualVehicleId);


                            }
                        }
                    }
                }
            }
            // Returned whatever happened to the individual uploads, so this value carries no
            // per-reading outcome.
            return new Result();
        }

        /// <summary>
        /// Updates the test tracked tire inspectionid onphoto.
        /// </summary>
        /// <param name="oldInspetionId">The old inspetion identifier.</param>
        /// <param name="newInspetionId">The new inspetion identifier.</param>
        private async Task UpdateTestTrackedTireInspectionIdonPhoto(int oldInspetionId, int newInspetionId)
        {
            // Photos are found by the old inspection id and moved to the new one by setting their
            // TestTrackedTireInspection field; the photo ids themselves do not change.
            List<TestTrackedTireInspectionPhoto> inspectionPhotoList = await GetTestTrackedTireInspectionPhotosAsync(oldInspetionId);

            foreach (TestTrackedTireInspectionPhoto inspectionPhoto in inspectionPhotoList)
            {
                inspectionPhoto.TestTrackedTireInspection = newInspetionId;
            }
            // All changed photos are written back in one call; with no photos an empty list is
            // saved.
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsPhoto(inspectionPhotoList.ToList());
        }

        /// <summary>
        /// Re-keys one photo row: it loads the photo by its old id, gives it the new id, deletes
        /// the old row and saves the photo again.
        /// </summary>
        private async Task UpdateTestTrackedTireInspectionPhototIdonTestTrackedTireInspection(int oldPhotoId, int newPhotoId)
        {
            TestTrackedTireInspectionPhoto inspectionPhoto = await GetTestTrackedTireInspectionPhotosByIDAsync(oldPhotoId);
            inspectionPhoto.Id = newPhotoId;
            // The delete goes by the oldPhotoId argument, not by the object, so setting Id just
            // before does not change which row is removed.
            await DeleteExistingTestTrackedTireInspectionsPhotoByPhotoId(oldPhotoId);
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsPhoto(new List<TestTrackedTireInspectionPhoto>() { inspectionPhoto });

        }

       /// <summary>
       /// Updates the test tracked tire inspection test odometer identifier onphoto.
       /// </summary>
       /// <param name="inspectionId">The inspection identifier.</param>
       /// <param name="newTestOdometerId">The new test odometer identifier.</param>
        private async Task UpdateTestTrackedTireInspectionTestOdometerIdonPhoto(int inspectionId, int newTestOdometerId)
        {
            // Points every photo of the inspection at the new odometer reading; the inspection id
            // used is unchanged, since the inspection itself is not re-keyed here.
            List<TestTrackedTireInspectionPhoto> inspectionPhotoList = await GetTestTrackedTireInspectionPhotosAsync(inspectionId);

            foreach (TestTrackedTireInspectionPhoto inspectionPhoto in inspectionPhotoList)
            {
                inspectionPhoto.TestOdometerReadingId = newTestOdometerId;
            }
            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsPhoto(inspectionPhotoList.ToList());
        }

        /// <summary>
        /// Updates the test odometer identifier on the test tracked tire inspections and their photos.
        /// </summary>
        /// <param name="oldTestOdometerId">The old test odometer identifier.</param>
        /// <param name="newTestOdometerId">The new test odometer identifier.</param>
        /// <param name="vehicleId">The vehicle identifier.</param>
        private async Task UpdateOdometerIdOnTestTrackedTireInspection(int oldTestOdometerId, int newTestOdometerId, int vehicleId)
        {

            // Only locally created inspections of the vehicle that still refer to the old reading
            // id are touched.
            List<TestTrackedTireInspection> inspections = await GetLocallyCreatedTestTrackedTireInspectionByOdometer(vehicleId, oldTestOdometerId);
            foreach (TestTrackedTireInspection inspection in inspections)
            {
                // Status 0 or null inspections reference the reading as fitment; every other
                // status as inspection reading.
                if (!inspection.Status.HasValue || inspection.Status == 0)
                {
                    inspection.FitmentTestOdometerReadingId = newTestOdometerId;
                }
                else
                {
                    inspection.InspectionTestOdometerReadingId = newTestOdometerId;
                }
                // Photos are updated one inspection at a time inside the loop, and the inspections
                // themselves are written together after it.
                await UpdateTestTrackedTireInspectionTestOdometerIdonPhoto(inspection.Id, newTestOdometerId);
            }
            // The inspections are saved with their existing ids; only the odometer reference
            // fields changed above.
            await sqlLiteRepository.SaveAllTestTrackedTireInspections(inspections.ToList());
        }

        /// <summary>
        /// Does the sync up asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task<List<Result>> DoSyncUpAsync()
        {
            // Created empty and returned at the end.
            List<Result> unsuccessfulTestTrackedTireInspectionErrorResults = new List<Result>();
            // Reads every locally changed inspection; a null or empty list returns the empty
            // result list straight away.
            List<TestTrackedTireInspection> inspections = await sqlLiteRepository.GetUpdatedTestTrackedTireInspection();
            if (inspections != null && inspections.Any())
            {
                // Sorts higher Status values first, for example 2, then 1, then 0; rows with a
                // null Status end up last because the default comparer orders null below every
                // value.
                inspections = inspections.OrderByDescending(a => a.Status).ToList();
                foreach (TestTrackedTireInspection inspection in inspections)
                {
                    // The vehicle's latest reading is looked up again for every inspection, so all
                    // inspections of one vehicle are sent pointing at the same reading,
                    // overwriting whatever reading id was stored.
                    TestOdometerReading testOdometerReading = await sqlLiteRepository.GetLatestTestOdometerreadingByVehicleId(inspection.IndividualVehicleId);

                    if (!inspection.Status.HasValue || inspection.Status == 0)
                    {
                        // Fitment-type rows (null or 0 Status) take the latest reading as their
                        // fitment reading and have any inspection reading cleared; the other rows
                        // keep their fitment reading and change only the inspection reading.
                        inspection.FitmentTestOdometerReadingId = testOdometerReading.Id;
                        inspection.InspectionTestOdometerReadingId = null;
                    }
                    else
                    {
                        inspection.InspectionTestOdometerReadingId = testOdometerReading.Id;
                    }
                
                    // The update time is also sent as a string produced by
                    // UtcDateForIncrementalSync.
                    inspection.LastUpdateDateTimeString = UtcDateForIncrementalSync.ToDateString(inspection.LastUpdateDateTime);
                    // All five child lists are read from the store and attached, so one HTTP call
                    // carries the inspection with its children.
                    inspection.TestTrackedTireInspectionRTDs = await sqlLiteRepository.GetTestTrackedTireInspectionRTDs(inspection.Id);
                    inspection.TestTrackedTireInspectionHTs = await sqlLiteRepository.GetTestTrackedTireInspectionHTs(inspection.Id);
                    inspection.TestTrackedTireInspectionDamages = await sqlLiteRepository.GetTestTrackedTireInspectionDamages(inspection.Id);
                    inspection.TestTrackedTireInspectionIWs = await sqlLiteRepository.GetTestTrackedTireInspectionIWs(inspection.Id);
                    inspection.TestTrackedTireInspectionCMs = await sqlLiteRepository.GetTestTrackedTireInspectionCMs(inspection.Id);
                    if (inspection.Status == 2)
                    {
                        // Status 2 inspections also carry their tire view, whose Status is
                        // overwritten from the inspection's TestTrackedTireStatus; this relies on
                        // that value being present for such rows.
                        inspection.TestTrackedTire = await GetViewTestTrackedTiresById(inspection.TestTrackedTireId);
                        inspection.TestTrackedTire.Status = inspection.TestTrackedTireStatus.Value;
                    }

                    // Exceptions are swallowed inside the helper, which then returns null, so a
                    // failed upload leaves this inspection changed for a later run.
                    Result result = await UploadTestTrackedTireInspectionsAsync(inspection);
                    // Re-keying happens only when the server returns no error and a positive id.
                    if (result != null && !result.HasError && result.Id > 0)
                    {
                        // The local row is deleted before it is saved with the server id. If the
                        // delete reports no rows, the children, photos and id stay as they were.
                        if (await sqlLiteRepository.DeleteTestTrackedTireInspectionLocally(inspection) > 0)
                        {
                            // originalId is kept because child rows and photos in the store are
                            // still keyed to it.
                            int originalId = inspection.Id;
                            inspection.Id = result.Id;
                            inspection.IsUpdated = false;
                            // The server's update time is converted to UTC before it is stored.
                            inspection.LastUpdateDateTime = result.LastUpdatedDateTime.ToUniversalTime();
                            await sqlLiteRepository.SaveTestTrackedTireInspection(inspection);

                            // Child rows under the old id are deleted here. The same objects, read
                            // before the delete, are re-pointed and saved again below, so their
                            // data survives the re-keying.
                            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsRTD(originalId);
                            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsHT(originalId);
                            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsCMByInspectionId(originalId);
                            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsDamageByInspectionId(originalId);
                            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsIWByInspectionId(originalId);
                            // Photos are not deleted; they are moved to the new inspection id in
                            // place.
                            await UpdateTestTrackedTireInspectionIdonPhoto(originalId, inspection.Id);

                            // For example, inspection 12 becoming 3401: its RTD rows were deleted
                            // under 12, and the same objects are now set to 3401 and saved again.
                            foreach (TestTrackedTireInspectionRTD rtd in inspection.TestTrackedTireInspectionRTDs)
                            {
                                rtd.TestTrackedTireInspectionId = inspection.Id;
                            }

                            foreach (TestTrackedTireInspectionHT ht in inspection.TestTrackedTireInspectionHTs)
                            {
                                ht.TestTrackedTireInspectionId = inspection.Id;
                            }

                            // HT and RTD rows are saved only after both loops have re-pointed
                            // them.
                            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsHT(inspection.TestTrackedTireInspectionHTs);
                            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsRTD(inspection.TestTrackedTireInspectionRTDs);

                            foreach (TestTrackedTireInspectionIW iw in inspection.TestTrackedTireInspectionIWs)
                            {
                                iw.TestTrackedTireInspectionId = inspection.Id;
                            }
                            foreach (TestTrackedTireInspectionDamage damage in inspection.TestTrackedTireInspectionDamages)
                            {
                                damage.TestTrackedTireInspectionId = inspection.Id;
                            }
                            // IW and damage rows are saved after both of their loops have set the
                            // new inspection id.
                            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsIW(inspection.TestTrackedTireInspectionIWs);
                            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsDamage(inspection.TestTrackedTireInspectionDamages);


                            foreach (TestTrackedTireInspectionCM cm in inspection.TestTrackedTireInspectionCMs)
                            {
                                cm.TestTrackedTireInspectionId = inspection.Id;
                            }
                            // CM rows are the last child list to be re-pointed and saved.
                            await sqlLiteRepository.SaveAllTestTrackedTireInspectionsCM(inspection.TestTrackedTireInspectionCMs);

                            // Read under the new inspection id, which finds the photos moved there
                            // by UpdateTestTrackedTireInspectionIdonPhoto above.
                            List<TestTrackedTireInspectionPhoto> photos = await GetTestTrackedTireInspectionPhotosAsync(inspection.Id);
                            if (photos != null && photos.Any())
                            {
                                // This call returns null when the upload throws; the photo steps
                                // are then skipped for this inspection.
                                List<Result> response = await UploadTestTrackedTireInspectionPhotosAsync(photos);
                                if (response == null)
                                {
                                    continue;
                                }

                                // Update Test Inspection phot ids with the right ids
                                foreach (Result res in response)
                                {
                                    // Each result maps a local photo id (OriginalId) to the
                                    // server's photo id, and the local photo row is re-keyed to
                                    // match.
                                    await UpdateTestTrackedTireInspectionPhototIdonTestTrackedTireInspection(res.OriginalId, res.Id);
                                }

                                // Re-read so the file upload below uses the server photo ids
                                // rather than the local ones.
                                photos = await GetTestTrackedTireInspectionPhotosAsync(inspection.Id);
                                foreach (TestTrackedTireInspectionPhoto photo in photos)
                                {
                                    // The boolean result is ignored. A path whose file cannot be
                                    // found makes the helper throw FileNotFoundException, and this
                                    // loop does not catch it.
                                    await UploadTestTrackedTireInspectionPhotoOnlyAsync(photo.Id, photo.PhotoPath);
                                }

                                if (photos != null && photos.Any())
                                {
                                    // Metadata goes up after the image files, through the list
                                    // overload, which swallows exceptions and returns null.
                                    await UpdateMetaDataForTestTrackedTireInspectionPhoto(photos);
                                }
                            }



                        }
                    }
                }
            }

            // Returned as built above; nothing in this method adds entries to it.
            return unsuccessfulTestTrackedTireInspectionErrorResults;
        }

        /// <summary>
        /// Uploads the test tracked tire inspections asynchronous.
        /// </summary>
        /// <param name="inspection">The inspection.</param>
        /// <returns></returns>
        private async Task<Result> UploadTestTrackedTireInspectionsAsync(TestTrackedTireInspection inspection)
        {
            // Stays null when the inspection is null or the call throws; callers treat null as a
            // failed upload.
            Result result = null;
            try
            {
                if (inspection != null)
                {
                    // Any exception from the HTTP call is caught below and discarded, leaving
                    // result null.
                    result = await testInstructionHttpRepository.SaveTestTrackedTireInspection(inspection);
                }
            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// Uploads the test tracked tire inspection photos asynchronous.
        /// </summary>
        /// <param name="inspectionPhotos">The inspection photos.</param>
        /// <returns></returns>
        private async Task<List<Result>> UploadTestTrackedTireInspectionPhotosAsync(List<TestTrackedTireInspectionPhoto> inspectionPhotos)
        {
            // Stays null when the list is null or the call throws; DoSyncUpAsync uses that null to
            // skip the photo steps for the inspection.
            List<Result> result = null;
            try
            {
                if (inspectionPhotos != null)
                {
                    result = await testInstructionHttpRepository.UploadTestTrackedTireInspectionPhotos(inspectionPhotos);
                }
            }
            catch (Exception)
            {

            }
            return result;
        }


        /// <summary>
        /// List overload: exceptions are caught and discarded, and null is returned for a null list
        /// or a failed call.
        /// </summary>
        private async Task<Result> UpdateMetaDataForTestTrackedTireInspectionPhoto(List<TestTrackedTireInspectionPhoto> photos)
        {
            Result result = null;
            try
            {
                if (photos != null)
                {
                    result = await testInstructionHttpRepository.UpdateMetaDataForTestTrackedTireInspectionPhoto(photos);
                }
            }
            catch (Exception)
            {

            }
            return result;
        }


        /// <summary>
        /// Wrapper overload: unlike the list overload it has no try block, so exceptions reach the
        /// caller, where ProcessTestTrackedTireInspectionPhotoUploadData catches them per
        /// inspection.
        /// </summary>
        private async Task<Result> UpdateMetaDataForTestTrackedTireInspectionPhoto(TestTrackedTireInspectionPhotoUpload photoUpload)
        {
            Result result = null;
            if (photoUpload != null)
            {
                result = await testInstructionHttpRepository.UpdateMetaDataForTestTrackedTireInspectionPhoto(photoUpload);
            }
            return result;
        }



        /// <summary>
        /// Uploads the test tracked tire inspection photos only asynchronous.
        /// </summary>
        /// <param name="testTrackedTireInspectionPhotoId">The test tracked tire inspection photo identifier.</param>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        private async Task<bool> UploadTestTrackedTireInspectionPhotoOnlyAsync(int testTrackedTireInspectionPhotoId, string path)
        {
            // A null or empty path returns false without touching storage.
            if (!string.IsNullOrEmpty(path))
            {
                // The file is resolved through PCLStorage's FileSystem.Current from the stored
                // photo path.
                IFile fileFromStorage = await FileSystem.Current.GetFileFromPathAsync(path);
                if (fileFromStorage != null)
                {
                    Stream fileStream = await fileFromStorage.OpenAsync(PCLStorage.FileAccess.Read);
                    // The file is opened read-only, and its name and stream are handed to the HTTP
                    // repository together with the photo id; the repository's answer is returned
                    // as is.
                    return await testInstructionHttpRepository.UploadTestTrackedTireInspectionPhotoAsync(testTrackedTireInspectionPhotoId, fileFromStorage.Name, fileStream);
                }
                else
                {
                    // A path that resolves to no file throws instead of returning false.
                    throw new FileNotFoundException();
                }

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the test odometer readings.
        /// </summary>
        /// <param name="testOdometerReadings">The test odometer readings.</param>
        /// <returns></returns>
        public async Task<bool> SaveTestOdometerReadings(TestOdometerReading testOdometerReadings)
        {
            // Saves one reading locally and returns the repository's boolean result.
            return await sqlLiteRepository.SaveTestOdometerReadings(testOdometerReadings);
        }

        /// <summary>
        /// Gets the next new test odometer identifier identifier asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetNextNewTestOdometerIdAsync()
        {
            // Supplies the id for a new local odometer reading; after an upload,
            // DoOdometerSyncUpAsync and ProcessOdometerUploadData move inspections and photos off
            // that id.
            return await sqlLiteRepository.GetNextNewTestOdometerIdAsync();
        }

        /// <summary>
        /// Gets the next new test tracked tire inspection photo identifier.
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetNextNewTestTrackedTireInspectionPhotoIdAsync()
        {
            // Supplies the id for a new local photo; sync later replaces it with the server's
            // photo id.
            return await sqlLiteRepository.GetNextNewTestTrackedTireInspectionPhotoIdAsync();
        }

        /// <summary>
        /// Deletes the existing test tracked tire inspections ht.
        /// </summary>
        /// <param name="testTrackedTireInspectionId">The test tracked tire inspection identifier.</param>
        /// <returns></returns>
        public async Task DeleteExistingTestTrackedTireInspectionsHT(int testTrackedTireInspectionId)
        {
            // Removes all HT rows stored under the given inspection id.
            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsHT(testTrackedTireInspectionId);
        }

        /// <summary>
        /// Deletes the existing test tracked tire inspections rtd.
        /// </summary>
        /// <param name="testTrackedTireInspectionId">The test tracked tire inspection identifier.</param>
        /// <returns></returns>
        public async Task DeleteExistingTestTrackedTireInspectionsRTD(int testTrackedTireInspectionId)
        {
            // Removes all RTD rows stored under the given inspection id.
            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsRTD(testTrackedTireInspectionId);
        }

        /// <summary>
        /// Deletes the existing test tracked tire inspections damage by inspection identifier.
        /// </summary>
        /// <param name="testTrackedTireInspectionId">The test tracked tire inspection identifier.</param>
        /// <returns></returns>
        public async Task DeleteExistingTestTrackedTireInspectionsDamageByInspectionId(int testTrackedTireInspectionId)
        {
            // Removes all damage rows stored under the given inspection id.
            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsDamageByInspectionId(testTrackedTireInspectionId);
        }



        /// <summary>
        /// Gets the next new test tracked tire inspection damage identifier.
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetNextNewTestTrackedTireInspectionDamageIdAsync()
        {
            // Supplies the id for a new local damage row.
            return await sqlLiteRepository.GetNextNewTestTrackedTireInspectionDamageIdAsync();
        }

        /// <summary>
        /// Gets the next new test tracked tire inspection iw identifier.
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetNextNewTestTrackedTireInspectionIWIdAsync()
        {
            // Supplies the id for a new local IW row.
            return await sqlLiteRepository.GetNextNewTestTrackedTireInspectionIWIdAsync();
        }

        /// <summary>
        /// Deletes the existing test tracked tire inspections iw by inspection identifier.
        /// </summary>
        /// <param name="testTrackedTireInspectionId">The test tracked tire inspection identifier.</param>
        /// <returns></returns>
        public async Task DeleteExistingTestTrackedTireInspectionsIWByInspectionId(int testTrackedTireInspectionId)
        {
            // Removes all IW rows stored under the given inspection id.
            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsIWByInspectionId(testTrackedTireInspectionId);
        }

        /// <summary>
        /// Gets the test tracked tire inspection photos.
        /// </summary>
        /// <param name="testTrackedTireinspectionId">The test tracked tireinspection identifier.</param>
        /// <returns></returns>
        public async Task<List<TestTrackedTireInspectionPhoto>> GetTestTrackedTireInspectionPhotosAsync(int testTrackedTireinspectionId)
        {
            // Used by the sync paths to find photos under an inspection's current id, both before
            // and after re-keying.
            return await sqlLiteRepository.GetTestTrackedTireInspectionPhotosAsync(testTrackedTireinspectionId);
        }

        /// <summary>
        /// Gets the test tracked tire inspection photos by identifier asynchronous.
        /// </summary>
        /// <param name="testTrackedTireinspectionPhotoId">The test tracked tireinspection photo identifier.</param>
        /// <returns></returns>
        public async Task<TestTrackedTireInspectionPhoto> GetTestTrackedTireInspectionPhotosByIDAsync(int testTrackedTireinspectionPhotoId)
        {
            // Used by the photo re-keying helper to load one photo by its local id.
            return await sqlLiteRepository.GetTestTrackedTireInspectionPhotosByIdAsync(testTrackedTireinspectionPhotoId);
        }

        /// <summary>
        /// Deletes the existing test tracked tire inspections photo by inspection identifier.
        /// </summary>
        /// <param name="testTrackedTireInspectionId">The test tracked tire inspection identifier.</param>
        /// <returns></returns>
        public async Task DeleteExistingTestTrackedTireInspectionsPhotoByInspectionId(int testTrackedTireInspectionId)
        {
            // Removes every photo row of the inspection; the rollback for a local-only inspection
            // in ProcessUpSyncFailed calls the same repository method directly.
            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsPhotoByInspectionId(testTrackedTireInspectionId);
        }

        /// <summary>
        /// Deletes the existing test tracked tire inspections photo by photo identifier.
        /// </summary>
        /// <param name="testTrackedTireInspectionPhotoId">The test tracked tire inspection photo identifier.</param>
        /// <returns></returns>
        private async Task DeleteExistingTestTrackedTireInspectionsPhotoByPhotoId(int testTrackedTireInspectionPhotoId)
        {
            // Deletes a single photo row by its id, used between re-keying a photo and saving it
            // again.
            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsPhotoById(testTrackedTireInspectionPhotoId);
        }

        /// <summary>
        /// Saves the view test tracked tires.
        /// </summary>
        /// <param name="viewTestTrackedTire">The view test tracked tire.</param>
        /// <returns></returns>
        public async Task<bool> SaveViewTestTrackedTires(ViewTestTrackedTire viewTestTrackedTire)
        {
            // Saves one tire view locally and returns the repository's boolean result.
            return await sqlLiteRepository.SaveViewTestTrackedTires(viewTestTrackedTire);
        }


        /// <summary>
        /// Gets the Custom Measurement Types for a test instruction id and language code
        /// </summary>
        /// <param name="testInstructionId"></param>
        /// <param name="languageCode"></param>
        /// <returns></returns>
        public async Task<List<CustomMeasurementType>> GetCustomMeasurementTypeByTestInstructionId(int testInstructionId, string languageCode)
        {
            // Reads the stored custom measurement types for one instruction in the requested
            // language, filled by the three reference downloads above.
            return await sqlLiteRepository.GetCustomMeasurementTypeByTestInstructionId(testInstructionId, languageCode);
        }

        /// <summary>
        /// Sets the updated odometer data.
        /// </summary>
        /// <param name="upSyncModel">The up synchronization model.</param>
        public async Task SetUpdatedOdometerData(UpSyncModel upSyncModel)
        {
            // Fills the batch model's odometer list from every locally changed reading; with none,
            // the model's list is left as it was.
            List<TestOdometerReading> TestOdometerReading = await sqlLiteRepository.GetUpdatedTestOdometerReading();
            if (TestOdometerReading != null && TestOdometerReading.Any())
            {
                // A new list is built, but it holds the same reading objects that came from the
                // store.
                List<TestOdometerReading> testOdometerReading = new List<TestOdometerReading>();
                foreach (TestOdometerReading item in TestOdometerReading)
                {
                    testOdometerReading.Add(item);
                }
                upSyncModel.TOdometerReadingSyncModel.TestOdometerReadings = testOdometerReading;
            }
        }

        /// <summary>
        /// Sets the updated odometer data by vehicle identifier.
        /// </summary>
        /// <param name="upSyncModel">The up synchronization model.</param>
        /// <param name="vehicleId">The vehicle identifier.</param>
        public async Task SetUpdatedOdometerDataByVehicleId(UpSyncModel upSyncModel, int vehicleId)
        {
            // Same as the method above, limited to one vehicle's changed readings.
            List<TestOdometerReading> TestOdometerReading = await sqlLiteRepository.GetUpdatedTestOdometerReadingByVehicleIdAsync(vehicleId);
            if (TestOdometerReading != null && TestOdometerReading.Any())
            {
                List<TestOdometerReading> testOdometerReading = new List<TestOdometerReading>();
                foreach (TestOdometerReading item in TestOdometerReading)
                {
                    testOdometerReading.Add(item);
                }
                upSyncModel.TOdometerReadingSyncModel.TestOdometerReadings = testOdometerReading;
            }
        }

        /// <summary>
        /// Sets the updated track tire inspection data.
        /// </summary>
        /// <param name="upSyncModel">The up synchronization model.</param>
        public async Task SetUpdatedTrackTireInspectionData(UpSyncModel upSyncModel)
        {
            // Prepares changed inspections the same way DoSyncUpAsync does but sends nothing, and
            // does not look up the latest odometer reading, so stored reading ids go out as they
            // are.
            List<TestTrackedTireInspection> inspections = await sqlLiteRepository.GetUpdatedTestTrackedTireInspection();

            if (inspections != null && inspections.Any())
            {
                // Same ordering as DoSyncUpAsync: higher Status first, null Status last.
                inspections = inspections.OrderByDescending(a => a.Status).ToList();
                List<TestTrackedTireInspection> testTrackedTireInspections = new List<TestTrackedTireInspection>();
                List<TestTrackedTireInspectionPhoto> testTrackedTireInspectionPhotos = new List<TestTrackedTireInspectionPhoto>();
                foreach (TestTrackedTireInspection inspection in inspections)
                {
                    if (!inspection.Status.HasValue || inspection.Status == 0)
                    {
                        // Fitment-type rows (null or 0 Status) go out with no inspection reading;
                        // their fitment reading is left as stored.
                        inspection.InspectionTestOdometerReadingId = null;
                    }
                    inspection.LastUpdateDateTimeString = UtcDateForIncrementalSync.ToDateString(inspection.LastUpdateDateTime);
                    inspection.TestTrackedTireInspectionRTDs = await sqlLiteRepository.GetTestTrackedTireInspectionRTDs(inspection.Id);
                    inspection.TestTrackedTireInspectionHTs = await sqlLiteRepository.GetTestTrackedTireInspectionHTs(inspection.Id);
                    inspection.TestTrackedTireInspectionDamages = await sqlLiteRepository.GetTestTrackedTireInspectionDamages(inspection.Id);
                    inspection.TestTrackedTireInspectionIWs = await sqlLiteRepository.GetTestTrackedTireInspectionIWs(inspection.Id);
                    inspection.TestTrackedTireInspectionCMs = await sqlLiteRepository.GetTestTrackedTireInspectionCMs(inspection.Id);
                    if (inspection.Status == 2)
                    {
                        inspection.TestTrackedTire = await GetViewTestTrackedTiresById(inspection.TestTrackedTireId);
                        // As in DoSyncUpAsync, this relies on TestTrackedTireStatus having a value
                        // for Status 2 rows.
                        inspection.TestTrackedTire.Status = inspection.TestTrackedTireStatus.Value;
                    }
                    testTrackedTireInspections.Add(inspection);


                    // Photos of every changed inspection are gathered into one flat list, in
                    // inspection order, since the batch model holds photos apart from inspections.
                    List<TestTrackedTireInspectionPhoto> photos = await sqlLiteRepository.GetTestTrackedTireInspectionPhotosAsync(inspection.Id);
                    testTrackedTireInspectionPhotos.AddRange(photos);                    
                }

                // Both model lists are set only when at least one changed inspection exists.
                upSyncModel.TTrackedTireInspectionSyncModel.TestTrackedTireInspections = testTrackedTireInspections;
                upSyncModel.TTrackedTireInspectionSyncModel.TestTrackedTireInspectionPhotos = testTrackedTireInspectionPhotos;
            }
        }

        /// <summary>
        /// Vehicle-limited overload with the same preparation steps as the overload above, drawing
        /// only on that vehicle's changed inspections.
        /// </summary>
        public async Task SetUpdatedTrackTireInspectionData(UpSyncModel upSyncModel, int vehicleId)
        {
            List<TestTrackedTireInspection> inspections = await sqlLiteRepository.GetUpdatedTestTrackedTireInspectionByVehicleIdAsync(vehicleId);

            if (inspections != null && inspections.Any())
            {
                inspections = inspections.OrderByDescending(a => a.Status).ToList();
                List<TestTrackedTireInspection> testTrackedTireInspections = new List<TestTrackedTireInspection>();
                List<TestTrackedTireInspectionPhoto> testTrackedTireInspectionPhotos = new List<TestTrackedTireInspectionPhoto>();
                foreach (TestTrackedTireInspection inspection in inspections)
                {
                    if (!inspection.Status.HasValue || inspection.Status == 0)
                    {
                        
                        // Clears the inspection reading on fitment-type rows, matching the
                        // overload above.
                        inspection.InspectionTestOdometerReadingId = null;
                    }

                    inspection.LastUpdateDateTimeString = UtcDateForIncrementalSync.ToDateString(inspection.LastUpdateDateTime);
                    inspection.TestTrackedTireInspectionRTDs = await sqlLiteRepository.GetTestTrackedTireInspectionRTDs(inspection.Id);
                    inspection.TestTrackedTireInspectionHTs = await sqlLiteRepository.GetTestTrackedTireInspectionHTs(inspection.Id);
                    inspection.TestTrackedTireInspectionDamages = await sqlLiteRepository.GetTestTrackedTireInspectionDamages(inspection.Id);
                    inspection.TestTrackedTireInspectionIWs = await sqlLiteRepository.GetTestTrackedTireInspectionIWs(inspection.Id);
                    inspection.TestTrackedTireInspectionCMs = await sqlLiteRepository.GetTestTrackedTireInspectionCMs(inspection.Id);
                    if (inspection.Status == 2)
                    {
                        inspection.TestTrackedTire = await GetViewTestTrackedTiresById(inspection.TestTrackedTireId);
                        // Attaches the tire view for Status 2 rows, with its Status taken from the
                        // inspection.
                        inspection.TestTrackedTire.Status = inspection.TestTrackedTireStatus.Value;
                    }
                    testTrackedTireInspections.Add(inspection);


                    List<TestTrackedTireInspectionPhoto> photos = await sqlLiteRepository.GetTestTrackedTireInspectionPhotosAsync(inspection.Id);
                    // Collects this inspection's photos into the batch's shared photo list.
                    testTrackedTireInspectionPhotos.AddRange(photos);
                }

                // The batch model gets the prepared inspections and photos only if something was
                // found.
                upSyncModel.TTrackedTireInspectionSyncModel.TestTrackedTireInspections = testTrackedTireInspections;
                upSyncModel.TTrackedTireInspectionSyncModel.TestTrackedTireInspectionPhotos = testTrackedTireInspectionPhotos;
            }
        }

        /// <summary>
        /// Does the process synchronize up response.
        /// </summary>
        /// <param name="odometerSyncResponseModel">The odometer synchronize response model.</param>
        /// <returns></returns>
        public async Task DoProcessOdometerUpSyncResponse(TOdometerReadingSyncResponseModel odometerSyncResponseModel)
        {
            // A null or empty response list does nothing; the response model itself has to be
            // non-null.
            if (odometerSyncResponseModel.TestOdometerReadingResponses != null
            && odometerSyncResponseModel.TestOdometerReadingResponses.Any())
            {
                await ProcessOdometerUploadData(odometerSyncResponseModel.TestOdometerReadingResponses);
            }
        }

        /// <summary>
        /// Does the process test tracked tire inspection up sync response.
        /// </summary>
        /// <param name="inspectionSyncResponseModel">The test tracked tire inspection synchronize response model.</param>
        /// <returns></returns>
        public async Task DoProcessTestTrackedTireInspectionUpSyncResponse(TTrackedTireInspectionSyncResponseModel inspectionSyncResponseModel)
        {
            // Inspections are handled before photos because the photo step reads photos under the
            // server inspection ids that the first step moves them to.
            if (inspectionSyncResponseModel.TestTrackedTireInspectionResponses != null
            && inspectionSyncResponseModel.TestTrackedTireInspectionResponses.Any())
            {
                await ProcessTestTrackedTireInspectionUploadData(inspectionSyncResponseModel.TestTrackedTireInspectionResponses);
            }

            if (inspectionSyncResponseModel.TestTrackedTireInspectionPhotoResponses != null
                && inspectionSyncResponseModel.TestTrackedTireInspectionPhotoResponses.Any())
            {
                // The inspection responses are passed along as well, because the photo step
                // uploads image files per inspection response.
                await ProcessTestTrackedTireInspectionPhotoUploadData(inspectionSyncResponseModel.TestTrackedTireInspectionPhotoResponses, inspectionSyncResponseModel.TestTrackedTireInspectionResponses);
            }
        }


        /// <summary>
        /// Processes the upload data.
        /// </summary>
        /// <param name="odometerUploadResponseModels">The odometer upload response models.</param>
        private async Task ProcessOdometerUploadData(List<TestOdometerReadingResponse> odometerUploadResponseModels)
        {
            // process odometers
            foreach (TestOdometerReadingResponse OdometerUploadResponse in odometerUploadResponseModels)
            {
                // Unsuccessful responses leave the local reading untouched.
                if (OdometerUploadResponse.IsSuccess)
                {
                   
                    // The delete runs first. If it reports false, nothing is saved. If it succeeds
                    // but the response carries no reading, the local row is gone and nothing
                    // replaces it.
                    if (await sqlLiteRepository.DeleteOdometerByIdAsync(OdometerUploadResponse.LocalRecordId) &&
                        OdometerUploadResponse.TestOdometerReading != null)
                    {
                       
                        // The server's copy is stored first, then inspections and photos that
                        // referred to the local id are moved to the server's reading id.
                        await sqlLiteRepository.SaveTestOdometerReadings(OdometerUploadResponse.TestOdometerReading);
                        await UpdateOdometerIdOnTestTrackedTireInspection(OdometerUploadResponse.LocalRecordId,
                        OdometerUploadResponse.TestOdometerReading.Id, OdometerUploadResponse.TestOdometerReading.IndividualVehicleId);
                    }
                }
            }
        }

        /// <summary>
        /// Processes the upload data.
        /// </summary>
        /// <param name="inspectionUploadResponseModels">The test tracked tire inspection upload response models.</param>
        private async Task ProcessTestTrackedTireInspectionUploadData(List<TestTrackedTireInspectionResponse> inspectionUploadResponseModels)
        {
            // process TestTrackedTireInspection
            foreach (TestTrackedTireInspectionResponse InspectionUploadResponse in inspectionUploadResponseModels)
            {
                // Only successful responses are applied.
                if (InspectionUploadResponse.IsSuccess)
                {
                    // The local copy is read before it is deleted, so its
                    // LastTestTrackedTireInspectionId is still available further down.
                    TestTrackedTireInspection localExistiingRec = await sqlLiteRepository.GetTestTrackedTireInspection(InspectionUploadResponse.LocalRecordId);
                    // Same order as the odometer case: delete the local row, then use the server
                    // copy only if the response carries one.
                    if (await sqlLiteRepository.DeleteTestTrackedTireInspectionByIdAsync(InspectionUploadResponse.LocalRecordId) &&
                        InspectionUploadResponse.TestTrackedTireInspection != null)
                    {
                        // A server copy with Id 0 is not stored, but the children under the local
                        // id are still deleted below and the remaining steps are skipped.
                        if (InspectionUploadResponse.TestTrackedTireInspection.Id != 0)
                        {
                            await sqlLiteRepository.SaveTestTrackedTireInspection(InspectionUploadResponse.TestTrackedTireInspection);
                        }
                        // Child rows under the local id are removed; the replacements come from
                        // the server copy's own child lists below, not from the local rows. Photos
                        // are kept and moved instead.
                        await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsRTD(InspectionUploadResponse.LocalRecordId);
                        await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsHT(InspectionUploadResponse.LocalRecordId);
                        await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsCMByInspectionId(InspectionUploadResponse.LocalRecordId);
                        await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsDamageByInspectionId(InspectionUploadResponse.LocalRecordId);
                        await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsIWByInspectionId(InspectionUploadResponse.LocalRecordId);


                        if (InspectionUploadResponse.TestTrackedTireInspection.Id != 0)
                        {
                            // For a Status 2 result, the inspection named by the local record's
                            // LastTestTrackedTireInspectionId is marked as no longer current.
                            if (InspectionUploadResponse.TestTrackedTireInspection.Status == 2 && localExistiingRec?.LastTestTrackedTireInspectionId != null)
                            {
                                TestTrackedTireInspection tired = await sqlLiteRepository.GetTestTrackedTireInspection(localExistiingRec.LastTestTrackedTireInspectionId.Value);
                                tired.IsCurrent = false;
                                await sqlLiteRepository.SaveTestTrackedTireInspection(tired);
                            }
                            // Photos stored under the local id are moved to the server inspection
                            // id so the photo step can find them.
                            await UpdateTestTrackedTireInspectionIdonPhoto(InspectionUploadResponse.LocalRecordId, InspectionUploadResponse.TestTrackedTireInspection.Id);

                            if (InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionRTDs != null)
                            {
                                foreach (TestTrackedTireInspectionRTD rtd in InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionRTDs)
                                {
                                    // RTD rows from the server get a fresh IdTemp and the server
                                    // inspection id before saving; a null list is skipped.
                                    rtd.IdTemp = Guid.NewGuid().ToString();
                                    rtd.TestTrackedTireInspectionId = InspectionUploadResponse.TestTrackedTireInspection.Id;
                                }
                                await sqlLiteRepository.SaveAllTestTrackedTireInspectionsRTD(InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionRTDs);
                            }

                            if (InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionHTs != null)
                            {
                                foreach (TestTrackedTireInspectionHT ht in InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionHTs)
                                {
                                    // HT rows are handled like RTD rows, with a new IdTemp each.
                                    ht.IdTemp = Guid.NewGuid().ToString();
                                    ht.TestTrackedTireInspectionId = InspectionUploadResponse.TestTrackedTireInspection.Id;
                                }
                                await sqlLiteRepository.SaveAllTestTrackedTireInspectionsHT(InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionHTs);
                            }

                            if (InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionIWs != null)
                            {
                                foreach (TestTrackedTireInspectionIW iw in InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionIWs)
                                {
                                    // IW rows only get the server inspection id; no IdTemp is set.
                                    iw.TestTrackedTireInspectionId = InspectionUploadResponse.TestTrackedTireInspection.Id;
                                }
                                await sqlLiteRepository.SaveAllTestTrackedTireInspectionsIW(InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionIWs);
                            }

                            if (InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionDamages != null)
                            {
                                foreach (TestTrackedTireInspectionDamage damage in InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionDamages)
                                {
                                    // Damage rows only get the server inspection id.
                                    damage.TestTrackedTireInspectionId = InspectionUploadResponse.TestTrackedTireInspection.Id;
                                }
                                await sqlLiteRepository.SaveAllTestTrackedTireInspectionsDamage(InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionDamages);
                            }

                            if (InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionCMs != null)
                            {
                                foreach (TestTrackedTireInspectionCM cm in InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionCMs)
                                {
                                    // CM rows only get the server inspection id.
                                    cm.TestTrackedTireInspectionId = InspectionUploadResponse.TestTrackedTireInspection.Id;
                                }
                                await sqlLiteRepository.SaveAllTestTrackedTireInspectionsCM(InspectionUploadResponse.TestTrackedTireInspection.TestTrackedTireInspectionCMs);
                            }
                            // The same IsCurrent clearing is done using the server copy's
                            // LastTestTrackedTireInspectionId. When both records name the same
                            // inspection, that row is simply written twice with IsCurrent false.
                            if (InspectionUploadResponse.TestTrackedTireInspection.Status == 2 && InspectionUploadResponse.TestTrackedTireInspection.LastTestTrackedTireInspectionId != null)
                            {
                                TestTrackedTireInspection tired = await sqlLiteRepository.GetTestTrackedTireInspection(InspectionUploadResponse.TestTrackedTireInspection.LastTestTrackedTireInspectionId.Value);
                                tired.IsCurrent = false;
                                await sqlLiteRepository.SaveTestTrackedTireInspection(tired);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes the upload data.
        /// </summary>
        /// <param name="inspectionPhotoUploadResponseModels">The test tracked tire inspection photo upload response models.</param>
        /// <param name="inspectionUploadResponseModels">The test tracked tire inspection upload response models.</param>
        private async Task ProcessTestTrackedTireInspectionPhotoUploadData(List<TestTrackedTireInspectionPhotoResponse> inspectionPhotoUploadResponseModels, List<TestTrackedTireInspectionResponse> inspectionUploadResponseModels)
        {
            // process TestTrackedTireInspection photos
            foreach (TestTrackedTireInspectionPhotoResponse InspectionUploadResponse in inspectionPhotoUploadResponseModels)
            {
                // Successful photo responses re-key the local photo row from LocalRecordId to the
                // server's photo id.
                if (InspectionUploadResponse.IsSuccess)
                {
                    if (InspectionUploadResponse.TestTrackedTireInspectionPhoto != null)
                    {
                        await UpdateTestTrackedTireInspectionPhototIdonTestTrackedTireInspection(InspectionUploadResponse.LocalRecordId, InspectionUploadResponse.TestTrackedTireInspectionPhoto.Id);
                    }
                }
            }

            // Upload the photos and their metadata
            foreach (TestTrackedTireInspectionResponse InspectionUploadResponse in inspectionUploadResponseModels)
            {
                try
                {
                    // A response with no inspection throws here; the catch below discards that
                    // exception and the loop moves on to the next response.
                    List<TestTrackedTireInspectionPhoto> photos = await GetTestTrackedTireInspectionPhotosAsync(InspectionUploadResponse.TestTrackedTireInspection.Id);


                    foreach (TestTrackedTireInspectionPhoto photo in photos)
                    {
                        // Sends each photo file by its server photo id; a missing file throws and
                        // ends this inspection's step through the catch.
                        await UploadTestTrackedTireInspectionPhotoOnlyAsync(photo.Id, photo.PhotoPath);
                    }

                    if (photos != null && photos.Any())
                    {
                        // The photos are wrapped in an upload object and sent through the overload
                        // that does not catch, so its failures also land in the catch below.
                        TestTrackedTireInspectionPhotoUpload photoUpload = new TestTrackedTireInspectionPhotoUpload();
                        photoUpload.Photos = photos;
                        await UpdateMetaDataForTestTrackedTireInspectionPhoto(photoUpload);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Gets the test inspection custom measurement by identifier
        /// </summary>
        /// <param name="testInstructionCustomMeasurementId"></param>
        /// <returns></returns>
        public async Task<TestInstructionCustomMeasurement> GetTestInstructionCustomMeasurementById(int testInstructionCustomMeasurementId)
        {            
            // Reads one stored instruction custom measurement by its id.
            return await sqlLiteRepository.GetTestInstructionCustomMeasurementById(testInstructionCustomMeasurementId);
        }

       /// <summary>
       /// Gets the next new test tracked tire inspection cm identifier asynchronous.
       /// </summary>
       /// <returns></returns>
        public async Task<int> GetNextNewTestTrackedTireInspectionCMIdAsync()
        {
            // Supplies the id for a new local CM row.
            return await sqlLiteRepository.GetNextNewTestTrackedTireInspectionCMIdAsync();
        }

        /// <summary>
        /// Deletes the existing test tracked tire inspections cm by inspection identifier.
        /// </summary>
        /// <param name="testTrackedTireInspectionId">The test tracked tire inspection identifier.</param>
        /// <returns></returns>
        public async Task DeleteExistingTestTrackedTireInspectionsCMByInspectionId(int testTrackedTireInspectionId)
        {
            // Removes all CM rows stored under the given inspection id.
            await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsCMByInspectionId(testTrackedTireInspectionId);
        }

        /// <summary>
        /// Gets the latest test odometerreading by vehicle identifier.
        /// </summary>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <param name="testInstructionID">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task<TestOdometerReading> GetLatestTestOdometerreadingByVehicleId(int vehicleId, int testInstructionID)
        {
            // Like the single-argument lookup, but also limited to one test instruction.
            return await sqlLiteRepository.GetLatestTestOdometerreadingByVehicleId(vehicleId, testInstructionID);
        }

        /// <summary>
        /// Gets the test odometer readings by vehicle identifier.
        /// </summary>
        /// <param name="vehicleId">The vehicle identifier.</param>
        /// <param name="testInstructionID">The test instruction identifier.</param>
        /// <returns></returns>
        public async Task<List<TestOdometerReading>> GetTestOdometerReadingsByVehicleId(int vehicleId, int testInstructionID)
        {
            // Lists a vehicle's readings for one test instruction.
            return await sqlLiteRepository.GetTestOdometerReadingsByVehicleId(vehicleId, testInstructionID);
        }

        /// <summary>
        /// Deletes the local test tracked tire inspection by identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public async Task DeleteLocalTestTrackedTireInspectionById(int id)
        {
            // Deletes the inspection row locally through the repository; its child rows are not
            // deleted by this method.
            await sqlLiteRepository.DeleteLocalTestTrackedTireInspectionById(id);
        }

        /// <summary>
        /// Downloads the test tracked tire inspection photograph asynchronous.
        /// </summary>
        /// <param name="testTrackedTireInspectionPhoto">The test tracked tire inspection photo.</param>
        /// <returns></returns>
        public async Task DownloadTestTrackedTireInspectionPhotoAsync(string testTrackedTireInspectionPhoto)
        {
            // Without a network connection the method returns having done nothing.
            if (await platformServcies.IsConnectedToNetwork())
            {
                // The same string is used as the key for the server download and as the name the
                // platform service saves the photo under.
                byte[] photoContent = await testInstructionHttpRepository.DownloadTestTrackedTireInspectionPhotoAsync(testTrackedTireInspectionPhoto);
                // Null or empty content is not saved.
                if (photoContent != null && photoContent.Length > 0)
                {
                    await platformServcies.SaveTestTrackedTirePhoto(photoContent, testTrackedTireInspectionPhoto);
                }
            }
        }

        /// <summary>
        /// Rolls back a failed sensor batch: rows with an id below zero are deleted locally, and
        /// the rest are kept with IsUpdated cleared. A null model returns at once.
        /// </summary>
        public async Task ProcessUpSyncFailed(TMSensorSyncModel tMSensorSyncModel)
        {
            if(tMSensorSyncModel == null)
            {
                return;
            }
            if (tMSensorSyncModel.TirematicsSensors != null)
            {
                foreach (TirematicsSensor tirematicsSensor in tMSensorSyncModel.TirematicsSensors)
                {
                    if (tirematicsSensor.Id < 0)
                    {
                        // Sensors with an id below zero are deleted from the local store.
                        await tirematicsSqlLiteRepository.DeleteTirematicsSensor(tirematicsSensor.Id);
                    }
                    else
                    {
                        // Other sensors stay, with IsUpdated cleared before the update, the same
                        // flag DoSyncUpAsync clears after a successful inspection upload.
                        tirematicsSensor.IsUpdated = false;
                        await tirematicsSqlLiteRepository.UpdateTirematicsSensor(tirematicsSensor);
                    }
                }
            }

            if (tMSensorSyncModel.TirematicsSensorPositionMappings != null)
            {
                foreach (TirematicsSensorPositionMapping tirematicsSensorPositionMapping in tMSensorSyncModel.TirematicsSensorPositionMappings)
                {
                    if (tirematicsSensorPositionMapping.Id < 0)
                    {
                        // Position mappings follow the same rule as sensors: an id below zero
                        // means delete, otherwise clear IsUpdated and update.
                        await tirematicsSqlLiteRepository.DeleteTirematicsSensorPositionMapping(tirematicsSensorPositionMapping.Id);
                    }
                    else
                    {
                        tirematicsSensorPositionMapping.IsUpdated = false;
                        await tirematicsSqlLiteRepository.UpdateTirematicsSensorPositionMapping(tirematicsSensorPositionMapping);
                    }
                }
            }

        }



        /// <summary>
        /// Rolls back a failed inspection batch with the same id-sign rule as the sensor overload;
        /// a null model returns at once.
        /// </summary>
        public async Task ProcessUpSyncFailed(TTrackedTireInspectionSyncModel trackedTireInspectionSyncModel)
        {
            if (trackedTireInspectionSyncModel == null)
            {
                return;
            }
            if (trackedTireInspectionSyncModel.TestTrackedTireInspections != null)
            {
                foreach (TestTrackedTireInspection testTrackedTireInspection in trackedTireInspectionSyncModel.TestTrackedTireInspections)
                {
                    if (testTrackedTireInspection.Id < 0)
                    {
                        // For an inspection with an id below zero, the row and every child list
                        // keyed to that id are deleted, including its photos.
                        await sqlLiteRepository.DeleteTestTrackedTireInspectionByIdAsync(testTrackedTireInspection.Id);
                        await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsCMByInspectionId(testTrackedTireInspection.Id);
                        await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsDamageByInspectionId(testTrackedTireInspection.Id);
                        await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsIWByInspectionId(testTrackedTireInspection.Id);
                        await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsPhotoByInspectionId(testTrackedTireInspection.Id);
                        await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsRTD(testTrackedTireInspection.Id);
                        await sqlLiteRepository.DeleteExistingTestTrackedTireInspectionsHT(testTrackedTireInspection.Id);
                    }
                    else
                    {
                        // Inspections with other ids are kept, with IsUpdated cleared, and saved.
                        testTrackedTireInspection.IsUpdated = false;
                        await sqlLiteRepository.SaveTestTrackedTireInspection(testTrackedTireInspection);
                    }
                }
            }
            if (trackedTireInspectionSyncModel.TestTrackedTireInspectionPhotos != null)
            {
                foreach (TestTrackedTireInspectionPhoto photo in trackedTireInspectionSyncModel.TestTrackedTireInspectionPhotos)
                {
                    if (photo.Id < 0)
                    {
                        // Photos with an id below zero are deleted through the object itself; the
                        // others are kept with IsUpdated cleared and written through
                        // insert-or-update.
                        await sqlLiteRepository.DeleteTestTrackedTireInspectionPhotoLocally(photo);
                    }
                    else
                    {
                        photo.IsUpdated = false;
                        await sqlLiteRepository.InsertOrUpdateTestTireInspectionPhoto(photo);
                    }
                }
            }
        }

        /// <summary>
        /// Rolls back a failed odometer batch; a null model returns at once.
        /// </summary>
        public async Task ProcessUpSyncFailed(TOdometerReadingSyncModel odometerReadingSyncModel)
        {
            if (odometerReadingSyncModel == null)
            {
                return;
            }

            foreach (TestOdometerReading photo in odometerReadingSyncModel.TestOdometerReadings)
            {
                if (photo.Id < 0)
                {
                    // Only readings with an id below zero are deleted. Other readings are left
                    // unchanged, with no IsUpdated reset, unlike the sensor and inspection
                    // overloads.
                    await sqlLiteRepository.DeleteTestOdometerReadingLocally(photo);
                }
            }
        }        
    }
}
