/*
 * Stores and reads tire-test data in a local SQLite database through connections obtained from the
 * base repository. The data covers inspections with their RTD, HT, IW, CM, damage and photo rows,
 * tracked-tire views, odometer readings and custom measurement types. Most save methods upsert
 * item by item: they look each row up by Id, then call InsertAsync or UpdateAsync. The RTD savers
 * instead delete the stored rows of every inspection or tracked tire named in the list and then
 * insert the whole list. Rows made on the device get negative Ids from the GetNextNew…IdAsync
 * methods, and the sync checks find them again by Id < 0 or the IsUpdated flag. Saving photos also
 * records a pending upload entry in the photo sync repository, keyed by the photo's SurrogateId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    /// <summary>
    /// Holds no state of its own besides the photo sync repository. Each method gets its connection
    /// afresh from the base through VerifyTableAndGetConnection or VerifyTablesAndGetConnection, so
    /// no method here depends on an earlier call having been made.
    /// </summary>
    public class TestTrackedInspectionSqlLiteRepository : BaseSqlLiteRepository, ITestTrackedTireInspectionSqlLiteRepository
    {
        /// <summary>
        /// Used only by SaveAllTestTrackedTireInspectionsPhoto, to look up and add pending upload
        /// log entries keyed by a photo's SurrogateId.
        /// </summary>
        private readonly IPhotoSyncSqlLiteRepository photoSyncSqlLiteRepository;

        /// <summary>
        /// The photo sync repository is stored as given, with no null check, and is only touched
        /// when photos are saved through the list saver.
        /// </summary>
        public TestTrackedInspectionSqlLiteRepository(IPhotoSyncSqlLiteRepository photoSyncSqlLiteRepository)
        {
            this.photoSyncSqlLiteRepository = photoSyncSqlLiteRepository;
        }

        /// <summary>
        /// Upserts one inspection: the lookup by Id decides between InsertAsync and UpdateAsync. A
        /// row with a negative local Id and a row with a positive Id are handled alike.
        /// </summary>
        public async Task SaveTestTrackedTireInspection(TestTrackedTireInspection testTrackedTireInspection)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            var res = await connection.Table<TestTrackedTireInspection>()
                .FirstOrDefaultAsync(x => x.Id == testTrackedTireInspection.Id);

            if (res == null)
            {
                await connection.InsertAsync(testTrackedTireInspection);
            }
            else
            {
                await connection.UpdateAsync(testTrackedTireInspection);
            }

        }

        /// <summary>
        /// Same lookup-then-insert-or-update as SaveTestTrackedTireInspection, run once per list
        /// item as separate statements with no transaction opened here. If one item fails, the
        /// items before it stay saved. An empty list writes nothing. If an Id appears twice, the
        /// first copy is inserted and the second then updates it, so the last copy wins.
        /// </summary>
        public async Task SaveAllTestTrackedTireInspections(List<TestTrackedTireInspection> testTrackedTireInspections)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            foreach (var inspection in testTrackedTireInspections)
            {
                var res = await connection.Table<TestTrackedTireInspection>()
                    .FirstOrDefaultAsync(x => x.Id == inspection.Id);

                if (res != null)
                {
                    await connection.UpdateAsync(inspection);
                }
                else
                {
                    await connection.InsertAsync(inspection);
                }
            }
        }

        /// <summary>
        /// Replaces the RTD rows of every inspection named in the list. First, for each item, all
        /// stored rows with that item's TestTrackedTireInspectionId are deleted; then the whole
        /// list is inserted in one InsertAllAsync call. Example: stored rows A and B belong to
        /// inspection 7, and the list holds C and D for inspection 7; afterwards only C and D
        /// remain. Inspections not named in the list keep their rows.
        /// </summary>
        public async Task SaveAllTestTrackedTireInspectionsRTD(List<TestTrackedTireInspectionRTD> testTrackedTireInspectionRTDs)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionRTD>();
            foreach (var inspection in testTrackedTireInspectionRTDs)
            {
                // Several list items for the same inspection repeat this query. The first pass
                // deletes the rows and later passes find none, so the repetition only costs extra
                // queries.
                var res = await connection.Table<TestTrackedTireInspectionRTD>().Where(x => x.TestTrackedTireInspectionId == inspection.TestTrackedTireInspectionId)
                    .ToListAsync();
               foreach(var t in res)
                {
                    await connection.DeleteAsync(t);
                }
            }

            // The insert has to come after the delete loop: done earlier, the new rows would match
            // the delete queries and be removed again.
            await connection.InsertAllAsync(testTrackedTireInspectionRTDs);
        }

        /// <summary>
        /// Same delete-then-insert replacement as the RTD saver, applied to HT rows keyed by
        /// TestTrackedTireInspectionId. The insert after the loop is what keeps the new rows.
        /// </summary>
        public async Task SaveAllTestTrackedTireInspectionsHT(List<TestTrackedTireInspectionHT> testTrackedTireInspectionHTs)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionHT>();
            foreach (var inspection in testTrackedTireInspectionHTs)
            {
                var res = await connection.Table<TestTrackedTireInspectionHT>().Where(x => x.TestTrackedTireInspectionId == inspection.TestTrackedTireInspectionId)
                    .ToListAsync();
                foreach (var t in res)
                {
                    await connection.DeleteAsync(t);
                }
            }
            await connection.InsertAllAsync(testTrackedTireInspectionHTs);
        }

        /// <summary>
        /// Upserts damage rows by their own Id and leaves stored damage rows that are absent from
        /// the list in place. A full replacement for an inspection needs
        /// DeleteExistingTestTrackedTireInspectionsDamageByInspectionId called first.
        /// </summary>
        public async Task SaveAllTestTrackedTireInspectionsDamage(List<TestTrackedTireInspectionDamage> testTrackedTireInspectionDamages)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionDamage>();
            await connection.Table<TestTrackedTireInspectionDamage>()
                    .ToListAsync();
            foreach (var damage in testTrackedTireInspectionDamages)
            {
                // The per-item lookup by Id picks UpdateAsync for a stored row and InsertAsync
                // otherwise. A duplicate Id in the list ends with the values of its last copy.
                var res = await connection.Table<TestTrackedTireInspectionDamage>().FirstOrDefaultAsync(x => x.Id == damage.Id);
                if (res != null)
                {
                    await connection.UpdateAsync(damage);
                }
                else
                {
                    await connection.InsertAsync(damage);
                }
            }
        }

        /// <summary>
        /// Per-Id upsert of IW rows, the same as the damage saver; stored IW rows that are not in
        /// the list remain.
        /// </summary>
        public async Task SaveAllTestTrackedTireInspectionsIW(List<TestTrackedTireInspectionIW> testTrackedTireInspectionIWs)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionIW>();
            await connection.Table<TestTrackedTireInspectionIW>()
                    .ToListAsync();
            foreach (var damage in testTrackedTireInspectionIWs)
            {
                var res = await connection.Table<TestTrackedTireInspectionIW>().FirstOrDefaultAsync(x => x.Id == damage.Id);
                if (res != null)
                {
                    await connection.UpdateAsync(damage);
                }
                else
                {
                    await connection.InsertAsync(damage);
                }
            }
        }

        /// <summary>
        /// Per-Id upsert of CM rows. Stored rows not in the list stay;
        /// DeleteExistingTestTrackedTireInspectionsCMByInspectionId clears an inspection's CM rows
        /// when a whole set is to be replaced.
        /// </summary>
        public async Task SaveAllTestTrackedTireInspectionsCM(List<TestTrackedTireInspectionCM> testTrackedTireInspectionCMs)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionCM>();
            await connection.Table<TestTrackedTireInspectionCM>()
                    .ToListAsync();
            foreach (var damage in testTrackedTireInspectionCMs)
            {
                var res = await connection.Table<TestTrackedTireInspectionCM>().FirstOrDefaultAsync(x => x.Id == damage.Id);
                if (res != null)
                {
                    await connection.UpdateAsync(damage);
                }
                else
                {
                    await connection.InsertAsync(damage);
                }
            }
        }

        /// <summary>
        /// Per-Id upsert of custom measurement types, which
        /// GetCustomMeasurementTypeByTestInstructionId later joins with instruction measurements
        /// and language rows.
        /// </summary>
        public async Task SaveAllCustomMeasurementTypes(List<CustomMeasurementType> customMeasurementTypes)
        {
            var connection = await VerifyTableAndGetConnection<CustomMeasurementType>();
            await connection.Table<CustomMeasurementType>()
                    .ToListAsync();
            foreach (var damage in customMeasurementTypes)
            {
                var res = await connection.Table<CustomMeasurementType>().FirstOrDefaultAsync(x => x.Id == damage.Id);
                if (res != null)
                {
                    await connection.UpdateAsync(damage);
                }
                else
                {
                    await connection.InsertAsync(damage);
                }
            }
        }

        /// <summary>
        /// Unlike its neighbours, this hands the whole list to the base InsertAllAsync with no
        /// lookup by Id, so it never chooses an update for rows that already exist.
        /// </summary>
        public async Task SaveAllCustomMeasurementTypeLanguages(List<CustomMeasurementTypeLanguage> customMeasurementTypeLanguages)
        {
            await InsertAllAsync<CustomMeasurementTypeLanguage>(customMeasurementTypeLanguages);
        }

        /// <summary>
        /// Per-Id upsert of test instruction custom measurements, which are read back by
        /// GetCustomMeasurementTypeByTestInstructionId and GetTestInstructionCustomMeasurementById.
        /// </summary>
        public async Task SaveAllTestInstructionCustomMeasurements(List<TestInstructionCustomMeasurement> testInstructionCustomMeasurement)
        {
            var connection = await VerifyTableAndGetConnection<TestInstructionCustomMeasurement>();
            await connection.Table<TestInstructionCustomMeasurement>()
                    .ToListAsync();
            foreach (var damage in testInstructionCustomMeasurement)
            {
                var res = await connection.Table<TestInstructionCustomMeasurement>().FirstOrDefaultAsync(x => x.Id == damage.Id);
                if (res != null)
                {
                    await connection.UpdateAsync(damage);
                }
                else
                {
                    await connection.InsertAsync(damage);
                }
            }
        }

        /// <summary>
        /// Upserts photos by Id and gives every saved photo a SurrogateId and a PhotoUploadLog
        /// entry in the photo sync repository, keyed by that SurrogateId. An existing photo keeps a
        /// non-empty SurrogateId and gets a log entry only when none is pending. A new photo always
        /// gets a freshly generated SurrogateId and a new log entry.
        /// </summary>
        public async Task SaveAllTestTrackedTireInspectionsPhoto(List<TestTrackedTireInspectionPhoto> testTrackedTireInspectionPhotos)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionPhoto>();
            await connection.Table<TestTrackedTireInspectionPhoto>()
                    .ToListAsync();
            foreach (var photo in testTrackedTireInspectionPhotos)
            {
                var res = await connection.Table<TestTrackedTireInspectionPhoto>().FirstOrDefaultAsync(x => x.Id == photo.Id);
                // A candidate value is taken from GenerateSurrogateId for every photo. It is
                // applied only when an existing photo has no SurrogateId, or when the photo is
                // being inserted.
                var surrogateId = GenerateSurrogateId;

                if (res != null)
                {
                    // A non-empty SurrogateId is kept because the pending-upload lookup below is
                    // keyed by it. Replacing it would detach the photo from a log entry already
                    // written for it.
                    photo.SurrogateId = string.IsNullOrEmpty(photo.SurrogateId) ? surrogateId : photo.SurrogateId;

                    await connection.UpdateAsync(photo);

                    // The log is checked after the update, so an existing photo that already has a
                    // pending upload entry does not get a second one.
                    var unSyncPhoto = await photoSyncSqlLiteRepository.GetUnSyncPhotoByTransactionSurrogateIdAsync(photo.SurrogateId);
                    if (unSyncPhoto == null)
                    {
                        // The log entry stores PhotoPath as FileName, the TestInspection module
                        // and the FileCreate status as strings, the photo's SurrogateId, and a
                        // fresh Id from GenerateNewGuid.
                        var objPhotoUploadLog = new PhotoUploadLog
                        {
                            Id = GenerateNewGuid,
                            FileName = photo.PhotoPath,
                            Module = Module.TestInspection.ToString(),
                            Status = PhotoUplodStatus.FileCreate.ToString(),
                            TransactionSurrogateId = photo.SurrogateId
                        };
                        await photoSyncSqlLiteRepository.SaveUnSyncPhoto(objPhotoUploadLog);
                    }
                }
                else
                {
                    // Any SurrogateId carried in by a new photo is overwritten with the generated
                    // value before the insert, and the log entry below uses that same value.
                    photo.SurrogateId = surrogateId;
                    await connection.InsertAsync(photo);

                    var objPhotoUploadLog = new PhotoUploadLog
                    {
                        Id = GenerateNewGuid,
                        FileName = photo.PhotoPath,
                        Module = Module.TestInspection.ToString(),
                        Status = PhotoUplodStatus.FileCreate.ToString(),
                        TransactionSurrogateId = photo.SurrogateId
                    };
                    // New photos get their log entry unconditionally, without the pending check
                    // used on the update path.
                    await photoSyncSqlLiteRepository.SaveUnSyncPhoto(objPhotoUploadLog);
                }
            }
        }

        /// <summary>
        /// Deletes every HT row of the given inspection with one DeleteAsync per row. If no row
        /// matches, nothing is deleted.
        /// </summary>
        public async Task DeleteExistingTestTrackedTireInspectionsHT(int testTrackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionHT>();
            var res = await connection.Table<TestTrackedTireInspectionHT>().Where(x => x.TestTrackedTireInspectionId == testTrackedTireInspectionId)
                    .ToListAsync();
            foreach (var photo in res)
            {
                await connection.DeleteAsync(photo);
            }
        }

        /// <summary>
        /// Deletes every RTD row of the given inspection, one row at a time. This is the same
        /// removal that SaveAllTestTrackedTireInspectionsRTD performs before it inserts.
        /// </summary>
        public async Task DeleteExistingTestTrackedTireInspectionsRTD(int testTrackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionRTD>();
            var res = await connection.Table<TestTrackedTireInspectionRTD>().Where(x => x.TestTrackedTireInspectionId == testTrackedTireInspectionId)
                    .ToListAsync();
            foreach (var photo in res)
            {
                await connection.DeleteAsync(photo);
            }
        }

        /// <summary>
        /// Deletes all damage rows of the inspection one by one. When nothing matches, ToListAsync
        /// gives an empty list and the loop does not run.
        /// </summary>
        public async Task DeleteExistingTestTrackedTireInspectionsDamageByInspectionId(int testTrackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionDamage>();
            var res = await connection.Table<TestTrackedTireInspectionDamage>().Where(x => x.TestTrackedTireInspectionId == testTrackedTireInspectionId)
                    .ToListAsync();
            if (res != null)
            {
                foreach (var damage in res)
                {
                    await connection.DeleteAsync(damage);
                }
            }
        }

        /// <summary>
        /// Deletes all IW rows of the inspection one by one, the same way as the damage delete.
        /// </summary>
        public async Task DeleteExistingTestTrackedTireInspectionsIWByInspectionId(int testTrackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionIW>();
            var res = await connection.Table<TestTrackedTireInspectionIW>().Where(x => x.TestTrackedTireInspectionId == testTrackedTireInspectionId)
                    .ToListAsync();
            if (res != null)
            {
                foreach (var tireInspectionIW in res)
                {
                    await connection.DeleteAsync(tireInspectionIW);
                }
            }
        }

        /// <summary>
        /// Deletes only the inspection's photos whose IsDownloaded is false; downloaded photos
        /// stay. The photo's TestTrackedTireInspection property holds the inspection Id here.
        /// Upload log entries in the photo sync repository are not removed.
        /// </summary>
        public async Task DeleteExistingTestTrackedTireInspectionsPhotoByInspectionId(int testTrackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionPhoto>();
            var res = await connection.Table<TestTrackedTireInspectionPhoto>().Where(x => !x.IsDownloaded && x.TestTrackedTireInspection == testTrackedTireInspectionId)
                    .ToListAsync();
            if (res != null)
            {
                foreach (var tireInspectionPhoto in res)
                {
                    await connection.DeleteAsync(tireInspectionPhoto);
                }
            }
        }

        /// <summary>
        /// Deletes the photo with the given Id, if there is one. Pending upload log entries for it
        /// in the photo sync repository are left alone.
        /// </summary>
        public async Task DeleteExistingTestTrackedTireInspectionsPhotoById(int testTrackedTireInspectionPhotoId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionPhoto>();
            var res = await connection.Table<TestTrackedTireInspectionPhoto>().Where(x => x.Id == testTrackedTireInspectionPhotoId)
                    .ToListAsync();
            if (res != null)
            {
                foreach (var tireInspectionPhoto in res)
                {
                    await connection.DeleteAsync(tireInspectionPhoto);
                }
            }
        }

        /// <summary>
        /// Replaces stored TestTrackedTiresRTD rows per TrackedTireId. All rows for each tracked
        /// tire named in the list are deleted, then the whole list is inserted, in the same order
        /// of steps as the inspection RTD saver.
        /// </summary>
        public async Task SaveAllTestTrackedTiresRTD(List<TestTrackedTiresRTD> testTrackedTiresRTDs)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTiresRTD>();
            foreach (var viewTestTrackedTire in testTrackedTiresRTDs)
            {
                var res = await connection.Table<TestTrackedTiresRTD>().Where(x => x.TrackedTireId == viewTestTrackedTire.TrackedTireId)
                    .ToListAsync();
                foreach (var t in res)
                {
                    await connection.DeleteAsync(t);
                }
            }

            await connection.InsertAllAsync(testTrackedTiresRTDs);
        }

        /// <summary>
        /// Upserts tracked-tire views by Id, but on update copies the stored ValidationColor into
        /// the incoming object, so an existing row keeps its stored colour whatever the caller
        /// supplied. New rows are inserted with whatever ValidationColor they carry.
        /// </summary>
        public async Task SaveAllViewTestTrackedTires(List<ViewTestTrackedTire> viewTestTrackedTires)
        {
            var connection = await VerifyTableAndGetConnection<ViewTestTrackedTire>();
            foreach (var viewTestTrackedTire in viewTestTrackedTires)
            {
                var res = await connection.Table<ViewTestTrackedTire>().FirstOrDefaultAsync(x => x.Id == viewTestTrackedTire.Id);

                if (res == null)
                {
                    await connection.InsertAsync(viewTestTrackedTire);
                }
                else
                {
                    // The assignment changes the caller's own object, so after the call that
                    // object holds the stored colour.
                    viewTestTrackedTire.ValidationColor = res.ValidationColor;
                    await connection.UpdateAsync(viewTestTrackedTire);
                }
            }
        }

        /// <summary>
        /// Per-item upsert of odometer readings by Id, with no success value returned.
        /// SaveTestOdometerReadings is the single-item form that reports whether a row changed.
        /// </summary>
        public async Task SaveAllTestOdometerReadings(List<TestOdometerReading> testOdometerReadings)
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();
            foreach (var testOdometerReading in testOdometerReadings)
            {
                var res = await connection.Table<TestOdometerReading>().FirstOrDefaultAsync(x => x.Id == testOdometerReading.Id);

                if (res == null)
                {
                    await connection.InsertAsync(testOdometerReading);
                }
                else
                {
                    await connection.UpdateAsync(testOdometerReading);
                }
            }
        }

        /// <summary>
        /// Hands out the next Id for a locally created odometer reading. The result is one below
        /// the lowest negative Id in the table, or -1 when the table is empty or holds no negative
        /// Id. Example: stored Ids 12, -1 and -3 give -4, and stored Ids 12 and 40 give -1. Nothing
        /// is reserved, so two calls made before a save return the same value.
        /// </summary>
        public async Task<int> GetNextNewTestOdometerIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();
            var count = await connection.Table<TestOdometerReading>().CountAsync();
            if (count > 0)
            {
                // Sorting the negative Ids in ascending order puts the most negative one first,
                // and that is the one FirstOrDefaultAsync returns.
                var item = await connection.Table<TestOdometerReading>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (item != null)
                {
                    // The assignment only changes the fetched object. No update is issued, so the
                    // table stays as it was and the value is simply returned.
                    return item.Id = item.Id - 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Same negative-Id scheme for photos: one below the lowest negative photo Id, otherwise
        /// -1, with nothing reserved between calls.
        /// </summary>
        public async Task<int> GetNextNewTestTrackedTireInspectionPhotoIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionPhoto>();
            var count = await connection.Table<TestTrackedTireInspectionPhoto>().CountAsync();
            if (count > 0)
            {
                var item = await connection.Table<TestTrackedTireInspectionPhoto>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (item != null)
                {
                    return item.Id = item.Id - 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Single-reading upsert that reports success: true when InsertAsync or UpdateAsync says at
        /// least one row changed, false otherwise. Both branches follow the same rule; the update
        /// branch just returns early.
        /// </summary>
        public async Task<bool> SaveTestOdometerReadings(TestOdometerReading testOdometerReadings)
        {
            bool success = false;
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();
            var tod = await connection.Table<TestOdometerReading>().FirstOrDefaultAsync(x => x.Id == testOdometerReadings.Id);
            if (tod == null)
            {
                var result = await connection.InsertAsync(testOdometerReadings);
                if (result > 0)
                    success = true;
            }
            else
            {
                var result = await connection.UpdateAsync(testOdometerReadings);
                return result > 0;
            }
            return success;
        }

        /// <summary>
        /// Single-view upsert that reports success the same way as SaveTestOdometerReadings. Unlike
        /// SaveAllViewTestTrackedTires, it writes the caller's ValidationColor as given.
        /// </summary>
        public async Task<bool> SaveViewTestTrackedTires(ViewTestTrackedTire viewTestTrackedTire)
        {
            bool success = false;
            var connection = await VerifyTableAndGetConnection<ViewTestTrackedTire>();
            var result = await connection.Table<ViewTestTrackedTire>().FirstOrDefaultAsync(x => x.Id == viewTestTrackedTire.Id);
            if (result == null)
            {
                var i = await connection.InsertAsync(viewTestTrackedTire);
                if (i > 0)
                    success = true;
            }
            else
            {
                var i = await connection.UpdateAsync(viewTestTrackedTire);
                return i > 0;
            }
            return success;
        }

        /// <summary>
        /// Loads one inspection and fills its TestTrackedTireInspectionRTDs and
        /// TestTrackedTireInspectionHTs from their tables; IW, CM, damage and photo rows have their
        /// own getters. The inspection must exist: FirstOrDefaultAsync gives null when no row
        /// matches, and the assignment to the child list then throws NullReferenceException.
        /// </summary>
        public async Task<TestTrackedTireInspection> GetTestTrackedTireInspection(int testTrackedTireInspectionId)
        {

            // Verifies all three tables that are read below before any query runs.
            var connection = await VerifyTablesAndGetConnection<TestTrackedTireInspection,
                TestTrackedTireInspectionRTD, TestTrackedTireInspectionHT>();
            var tireInspection = await connection.Table<TestTrackedTireInspection>().FirstOrDefaultAsync(a => a.Id == testTrackedTireInspectionId);
            var tireInspectionRTD = await connection.Table<TestTrackedTireInspectionRTD>()
                .Where(a => a.TestTrackedTireInspectionId == testTrackedTireInspectionId)
                .ToListAsync();
            tireInspection.TestTrackedTireInspectionRTDs = tireInspectionRTD;
            var tireInspectionHT = await connection.Table<TestTrackedTireInspectionHT>()
                .Where(a => a.TestTrackedTireInspectionId == testTrackedTireInspectionId)
                .ToListAsync();
            tireInspection.TestTrackedTireInspectionHTs = tireInspectionHT;
            return tireInspection;
        }

        /// <summary>
        /// Only tracked tires of the instruction and fleet whose Status, read as TrackedTireStatus,
        /// is OnVehicle.
        /// </summary>
        public async Task<List<ViewTestTrackedTire>> GetViewTestTrackedTiresByTestInstructionId(int testInstructionId, int fleetId)
        {
            // When the instruction, the fleet and the OnVehicle status do not all match, an empty
            // list is returned.
            var connection = await VerifyTableAndGetConnection<ViewTestTrackedTire>();
            return await connection.Table<ViewTestTrackedTire>().Where(a => a.TestInstructionId == testInstructionId && a.FleetId == fleetId
                                                                            && ((TrackedTireStatus)a.Status) == TrackedTireStatus.OnVehicle).ToListAsync();
        }

        /// <summary>
        /// Returns null when no view has this Id.
        /// </summary>
        public async Task<ViewTestTrackedTire> GetViewTestTrackedTiresById(int Id)
        {
            var connection = await VerifyTableAndGetConnection<ViewTestTrackedTire>();
            return await connection.Table<ViewTestTrackedTire>().FirstOrDefaultAsync(a => a.Id == Id);
        }

        /// <summary>
        /// Updates only when a view with the same Id is stored; otherwise nothing is written and no
        /// error is raised. The caller's ValidationColor is written as given.
        /// </summary>
        public async Task UpdateViewTestTrackedTiresById(ViewTestTrackedTire viewTestTrackedTire)
        {
            var connection = await VerifyTableAndGetConnection<ViewTestTrackedTire>();
            var tire = await connection.Table<ViewTestTrackedTire>().FirstOrDefaultAsync(a => a.Id == viewTestTrackedTire.Id);
            if (tire != null)
            {
                await connection.UpdateAsync(viewTestTrackedTire);
            }
        }

        /// <summary>
        /// Returns the first stored row for the tracked tire, or null. There is no ordering, so
        /// when several rows share the TrackedTireId, any one of them may come back.
        /// </summary>
        public async Task<TestTrackedTiresRTD> GetTestTrackedTiresRTDByTrackedTireId(int trackedTireId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTiresRTD>();
            return await connection.Table<TestTrackedTiresRTD>().FirstOrDefaultAsync(a => a.TrackedTireId == trackedTireId);
        }

        /// <summary>
        /// Newest reading by DateTime for the vehicle, ignoring readings flagged IsDeleted, or null
        /// when none qualify. Example: readings at 09:00 and 14:00 where the 14:00 one is deleted
        /// give the 09:00 reading.
        /// </summary>
        public async Task<TestOdometerReading> GetLatestTestOdometerreadingByVehicleId(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();
            return await connection.Table<TestOdometerReading>().Where(a => a.IsDeleted == false && a.IndividualVehicleId == vehicleId).OrderByDescending(b => b.DateTime).FirstOrDefaultAsync();
        }

        /// <summary>
        /// All readings of the vehicle, newest first, including those flagged IsDeleted, unlike the
        /// overload that also takes a test instruction.
        /// </summary>
        public async Task<List<TestOdometerReading>> GetTestOdometerReadingsByVehicleId(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();
            return await connection.Table<TestOdometerReading>().Where(a => a.IndividualVehicleId == vehicleId).OrderByDescending(b => b.DateTime).ToListAsync();
        }

        /// <summary>
        /// Returns null when no reading has this Id.
        /// </summary>
        public async Task<TestOdometerReading> GetTestOdometerreadingById(int id)
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();
            return await connection.Table<TestOdometerReading>().FirstOrDefaultAsync(a => a.Id == id);
        }

        /// <summary>
        /// Returns inspections that reference the given reading as either their fitment odometer or
        /// their inspection odometer.
        /// </summary>
        public async Task<List<TestTrackedTireInspection>> GetTestTrackedTireInspectionByOdometer(int vehicleId, int odometerId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            return await connection.Table<TestTrackedTireInspection>().Where(a => a.FitmentTestOdometerReadingId == odometerId || a.InspectionTestOdometerReadingId == odometerId).ToListAsync();
        }

        /// <summary>
        /// Get TestTrackedTireInspection by odometer ID: the fitment odometer when mounting, otherwise the inspection odometer.
        /// </summary>
        /// <param name="vehicleId">The vehicle id.</param>
        /// <param name="odometerId">The odometer reading id.</param>
        /// <param name="isMount">True to match the fitment odometer, false to match the inspection odometer.</param>
        /// <returns>The matching inspections.</returns>
        public async Task<List<TestTrackedTireInspection>> GetTestTrackedTireInspectionByOdometerandInspectionStatus(int vehicleId, int odometerId, bool isMount)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            // Both branches below replace this empty list with the query result, so a reading that
            // no inspection references gives an empty list.
            List<TestTrackedTireInspection> testTrackedTireInspection = new List<TestTrackedTireInspection>();
            if (isMount)
            {
                testTrackedTireInspection = await connection.Table<TestTrackedTireInspection>().Where(a => a.FitmentTestOdometerReadingId == odometerId).ToListAsync();
            }
            else
            {
                testTrackedTireInspection = await connection.Table<TestTrackedTireInspection>().Where(a => a.InspectionTestOdometerReadingId == odometerId).ToListAsync();
            }

            return testTrackedTireInspection;
        }

        /// <summary>
        /// Latest inspection by LastUpdateDateTime for the vehicle and mounting position code, or
        /// null when none exists. The code is compared as an exact string.
        /// </summary>
        public async Task<TestTrackedTireInspection> GetTestTrackedTireInspectionByOdometer(int vehicleId, string mountingPos)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            return await connection.Table<TestTrackedTireInspection>().Where(a => a.IndividualVehicleId == vehicleId && a.MountingPositionCode == mountingPos).OrderByDescending(a => a.LastUpdateDateTime).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Local or changed inspections tied to one inspection odometer reading. The condition
        /// groups as ((Id &lt; 0 and the vehicle matches) or IsUpdated) and the odometer matches.
        /// So a row with IsUpdated set qualifies whichever vehicle it belongs to, as long as its
        /// InspectionTestOdometerReadingId is the given one.
        /// </summary>
        public async Task<List<TestTrackedTireInspection>> GetLocallyCreatedTestTrackedTireInspectionByOdometer(int vehicleId, int odometerId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            return await connection.Table<TestTrackedTireInspection>().Where(a => ((a.Id < 0 && a.IndividualVehicleId == vehicleId) || a.IsUpdated) && a.InspectionTestOdometerReadingId == odometerId).ToListAsync();
        }

        /// <summary>
        /// Local or changed inspections of a vehicle within a test instruction. First the Ids of
        /// every odometer reading for that instruction and vehicle are collected. Then inspections
        /// are kept that pass the same ((Id &lt; 0 and vehicle) or IsUpdated) rule and whose
        /// fitment or inspection odometer Id is in that set. If no readings match, the set is empty
        /// and so is the result.
        /// </summary>
        public async Task<List<TestTrackedTireInspection>> GetLocallyCreatedTestTrackedTireInspection(int testInstructionId, int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();

            // Makes sure the odometer table is verified before it is read through the connection
            // obtained above.
            await VerifyTableAndGetConnection<TestOdometerReading>();
            var locallyCreatedOdometers = await connection.Table<TestOdometerReading>().Where(a => a.TestInstructionId == testInstructionId && a.IndividualVehicleId == vehicleId).ToListAsync();
            // The Id list is captured by the query below, where Contains on this list becomes an
            // IN test in the generated SQL.
            var temp = locallyCreatedOdometers.Select(x => x.Id).ToList();

            return await connection.Table<TestTrackedTireInspection>().Where(a => ((a.Id < 0 && a.IndividualVehicleId == vehicleId) || a.IsUpdated) && (temp.Contains(a.FitmentTestOdometerReadingId) || temp.Contains((int)a.InspectionTestOdometerReadingId))).ToListAsync(); ;
        }

        /// <summary>
        /// Builds one row per mounting position of the vehicle's layout. Each row carries the
        /// current inspection of the test instruction at that position, if there is one, and the
        /// dates of its fitment and inspection odometer readings. Positions without a current
        /// inspection still appear, with the inspection columns empty. Rows come back ordered by
        /// the position's Order.
        /// </summary>
        public async Task<List<TestTrackedTireInspectionInfo>> GetTestTrackedTireInspectionInfo(int countryId, int testInstructionId, int vehicleId)
        {
            // Verifies the layout tables here, and in the next call the inspection, tracked-tire,
            // odometer and country tables that the SQL joins.
            var connection = await VerifyTablesAndGetConnection<Vehicle,FleetVehicleType, VehicleLayoutMountingPosition, VehicleLayoutAxle>();
            await VerifyTablesAndGetConnection<TestTrackedTireInspection,ViewTestTrackedTire,TestOdometerReading, Country>();
            // countryId must match a stored Country. Its row is dereferenced while the format
            // arguments are built, so a missing row throws NullReferenceException before any SQL
            // runs.
            var country = await connection.Table<Country>().FirstOrDefaultAsync(a => a.Id == countryId);

            // string.Format puts testInstructionId in place of {1} and vehicleId in place of {2};
            // both are ints and are written into the SQL text as numbers. The subquery joins each
            // inspection to its ViewTestTrackedTire for TireNumber and ProductName, and only
            // inspections with IsCurrent = 1 for this vehicle and position are attached. SQLite's
            // || turns tire number 12 and product name A into 12-A, and a NULL on either side
            // makes ProductName NULL.
            var query = string.Format(@"SELECT	iv.Id,
		            vp.MountingPositionCode as Code,
		            vla.YAxisGap as AxisMinY,
	                vp.XAxis as AxisX,
	                vp.IsOuterTire,
	                vp.[Order],
	                vla.AxleTypeId as AxleId,
	                tttt.TireNumber || '-' || tttt.ProductName as ProductName,
	                tor1.DateTime as FitmentOdometerReadingDate,
	                tor2.DateTime as InspectionOdometerReadingDate,
	                tttt.InspectionAverageRtd,
	                tttt.Id TestTrackedTireInspectionId,
                    tttt.LastUpdateDateTime as LastUpdateDateTime,
	                tttt.TestInstructionProductId,
		            tttt.TestTrackedTireId,
	                tttt.Color, vp.NextMountingPositionCodeAntiClockwiseOuter, vp.PrevMountingPositionCodeAntiClockwiseOuter, tttt.InspectionStatus as InspectionStatus,
	                vp.AxleNumber
            FROM Vehicle AS iv
                    INNER JOIN FleetVehicleType AS fv ON iv.FleetVehicleTypeId = fv.id
		            INNER JOIN VehicleLayoutMountingPosition AS vp ON vp.vehiclelayoutid = fv.vehiclelayoutid
		            left join VehicleLayoutAxle vla on vla.AxleNumber = vp.AxleNumber and vla.VehicleLayoutId = fv.VehicleLayoutId
		            LEFT OUTER JOIN
		            (	select TireNumber, ProductName, TestInstructionProductId, Color, InspectionAverageRtd, TestTrackedTireInspection.Id,IndividualVehicleId, MountingPositionCode, IsCurrent,TestInstructionId, FitmentTestOdometerReadingId, InspectionTestOdometerReadingId, InspectionCutChipDamageId,TestTrackedTireInspection.TestTrackedTireId as TestTrackedTireId,TestTrackedTireInspection.LastUpdateDateTime as LastUpdateDateTime, TestTrackedTireInspection.Status as InspectionStatus
			            from TestTrackedTireInspection inner join ViewTestTrackedTire
			            on TestTrackedTireInspection.TestTrackedTireId = ViewTestTrackedTire.id
			            where TestInstructionId = {1}) tttt
		            ON tttt.IndividualVehicleId=iv.id  AND tttt.MountingPositionCode = vp.MountingPositionCode AND tttt.IsCurrent = 1
		            LEFT OUTER JOIN TestOdometerReading tor1 ON tttt.FitmentTestOdometerReadingId=tor1.Id
		            LEFT OUTER JOIN TestOdometerReading tor2 ON tttt.InspectionTestOdometerReadingId = tor2.Id
            WHERE	iv.id = {2}
            ORDER BY vp.[Order]", countryId, testInstructionId, vehicleId, country.PreferredMountingPositionDesc);

            // QueryAsync maps result columns to TestTrackedTireInspectionInfo properties by the
            // column names and aliases in the SQL, so renaming an alias changes which property
            // gets filled.
            var res = await connection.QueryAsync<TestTrackedTireInspectionInfo>(query);
            return res;
        }

        /// <summary>
        /// All inspections of the vehicle, across every test instruction and whatever their sync
        /// state.
        /// </summary>
        public async Task<List<TestTrackedTireInspection>> GetTestTrackedTireInspectionByVehicleId(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            return await connection.Table<TestTrackedTireInspection>().Where(a => a.IndividualVehicleId == vehicleId).ToListAsync();
        }

        /// <summary>
        /// Returns all RTD rows of the inspection, or an empty list when none match.
        /// </summary>
        public async Task<List<TestTrackedTireInspectionRTD>> GetTestTrackedTireInspectionRTDs(int testTrackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionRTD>();
            return await connection.Table<TestTrackedTireInspectionRTD>().Where(a => a.TestTrackedTireInspectionId == testTrackedTireInspectionId).ToListAsync();
        }

        /// <summary>
        /// Returns all IW rows of the inspection, or an empty list when none match.
        /// </summary>
        public async Task<List<TestTrackedTireInspectionIW>> GetTestTrackedTireInspectionIWs(int testTrackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionIW>();
            return await connection.Table<TestTrackedTireInspectionIW>().Where(a => a.TestTrackedTireInspectionId == testTrackedTireInspectionId).ToListAsync();
        }

        /// <summary>
        /// Returns all HT rows of the inspection; GetTestTrackedTireInspection attaches the same
        /// rows to the inspection object.
        /// </summary>
        public async Task<List<TestTrackedTireInspectionHT>> GetTestTrackedTireInspectionHTs(int testTrackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionHT>();
            return await connection.Table<TestTrackedTireInspectionHT>().Where(a => a.TestTrackedTireInspectionId == testTrackedTireInspectionId).ToListAsync();
        }

        /// <summary>
        /// Returns all CM rows of the inspection, or an empty list when none match.
        /// </summary>
        public async Task<List<TestTrackedTireInspectionCM>> GetTestTrackedTireInspectionCMs(int testTrackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionCM>();
            return await connection.Table<TestTrackedTireInspectionCM>().Where(a => a.TestTrackedTireInspectionId == testTrackedTireInspectionId).ToListAsync();
        }
        /// <summary>
        /// Returns all damage rows of the inspection, or an empty list when none match.
        /// </summary>
        public async Task<List<TestTrackedTireInspectionDamage>> GetTestTrackedTireInspectionDamages(int testTrackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionDamage>();
            return await connection.Table<TestTrackedTireInspectionDamage>().Where(a => a.TestTrackedTireInspectionId == testTrackedTireInspectionId).ToListAsync();
        }

        /// <summary>
        /// Next local inspection Id: one below the lowest negative Id, otherwise -1.
        /// IsSyncUpRequiredAsync and GetUpdatedTestTrackedTireInspection later treat such negative
        /// Ids as pending.
        /// </summary>
        public async Task<int> GetNextNewInspectionIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            var count = await connection.Table<TestTrackedTireInspection>().CountAsync();
            if (count > 0)
            {
                var item = await connection.Table<TestTrackedTireInspection>().Where(x => x.Id < 0).OrderBy(x => x.Id)
                    .FirstOrDefaultAsync();
                if (item != null)
                {
                    return item.Id = item.Id - 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// True when any inspection has a negative, locally created Id or has the IsUpdated flag
        /// set.
        /// </summary>
        public async Task<bool> IsSyncUpRequiredAsync()
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            var inspections = await connection.Table<TestTrackedTireInspection>().Where(x => x.Id < 0 || x.IsUpdated)
                .CountAsync();
            return inspections > 0;
        }

        /// <summary>
        /// The same check limited to one vehicle. The parentheses make the vehicle filter apply to
        /// both the negative-Id case and the IsUpdated case.
        /// </summary>
        public async Task<bool> IsSyncUpRequiredByVehicleIdAsync(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            var inspections = await connection.Table<TestTrackedTireInspection>().Where(x => x.IndividualVehicleId == vehicleId && (x.Id < 0 || x.IsUpdated))
                .CountAsync();
            return inspections > 0;
        }

        /// <summary>
        /// Odometer readings count as pending only through a negative Id. There is no IsUpdated
        /// test here, so a changed reading with a positive Id does not make this true.
        /// </summary>
        public async Task<bool> IsOdometerSyncUpRequiredAsync()
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();

            var odometerReading = await connection.Table<TestOdometerReading>().Where(x => x.Id < 0).CountAsync();
            return odometerReading > 0;
        }

        /// <summary>
        /// The negative-Id odometer check limited to one vehicle.
        /// </summary>
        public async Task<bool> IsOdometerSyncUpRequiredByVehicleIdAsync(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();

            var odometerReading = await connection.Table<TestOdometerReading>().Where(x => x.Id < 0 && x.IndividualVehicleId == vehicleId).CountAsync();
            return odometerReading > 0;
        }

        /// <summary>
        /// Returns as a list the same rows that IsSyncUpRequiredAsync counts.
        /// </summary>
        public async Task<List<TestTrackedTireInspection>> GetUpdatedTestTrackedTireInspection()
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            return await connection.Table<TestTrackedTireInspection>().Where(x => x.Id < 0 || x.IsUpdated == true)
                    .ToListAsync();
        }

        /// <summary>
        /// Returns as a list the same rows that IsSyncUpRequiredByVehicleIdAsync counts.
        /// </summary>
        public async Task<List<TestTrackedTireInspection>> GetUpdatedTestTrackedTireInspectionByVehicleIdAsync(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            return await connection.Table<TestTrackedTireInspection>().Where(x => x.IndividualVehicleId == vehicleId && (x.Id < 0 || x.IsUpdated))
                    .ToListAsync();
        }

        /// <summary>
        /// Returns as a list the negative-Id readings that IsOdometerSyncUpRequiredAsync counts.
        /// </summary>
        public async Task<List<TestOdometerReading>> GetUpdatedTestOdometerReading()
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();
            return await connection.Table<TestOdometerReading>().Where(x => x.Id < 0)
                    .ToListAsync();
        }

        /// <summary>
        /// Returns the negative-Id readings of one vehicle, matching
        /// IsOdometerSyncUpRequiredByVehicleIdAsync.
        /// </summary>
        public async Task<List<TestOdometerReading>> GetUpdatedTestOdometerReadingByVehicleIdAsync(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();
            return await connection.Table<TestOdometerReading>().Where(x => x.Id < 0 && x.IndividualVehicleId == vehicleId)
                    .ToListAsync();
        }

        /// <summary>
        /// Deletes by the object's primary key through DeleteAsync and returns the number of rows
        /// removed, 0 when no row had that key.
        /// </summary>
        public async Task<int> DeleteTestOdometerReadingLocally(TestOdometerReading testOdometerReading)
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();

            return await connection.DeleteAsync(testOdometerReading);
        }

        /// <summary>
        /// Deletes the photo by its primary key and returns the row count. Upload log entries in
        /// the photo sync repository are not touched.
        /// </summary>
        public async Task<int> DeleteTestTrackedTireInspectionPhotoLocally(TestTrackedTireInspectionPhoto testTrackedTireInspectionPhoto)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionPhoto>();

            return await connection.DeleteAsync(testTrackedTireInspectionPhoto);
        }

        /// <summary>
        /// Deletes the inspection by its primary key and returns the row count. The inspection's
        /// child rows stay in their tables.
        /// </summary>
        public async Task<int> DeleteTestTrackedTireInspectionLocally(TestTrackedTireInspection testTrackedTireInspection)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();

            return await connection.DeleteAsync(testTrackedTireInspection);
        }

        /// <summary>
        /// Next local damage Id, using the same scheme: one below the lowest negative damage Id,
        /// otherwise -1.
        /// </summary>
        public async Task<int> GetNextNewTestTrackedTireInspectionDamageIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionDamage>();
            var count = await connection.Table<TestTrackedTireInspectionDamage>().CountAsync();
            if (count > 0)
            {
                var item = await connection.Table<TestTrackedTireInspectionDamage>().Where(x => x.Id < 0).OrderBy(x => x.Id)
                    .FirstOrDefaultAsync();
                if (item != null)
                {
                    return item.Id = item.Id - 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Next local IW Id, using the same scheme: one below the lowest negative IW Id, otherwise
        /// -1.
        /// </summary>
        public async Task<int> GetNextNewTestTrackedTireInspectionIWIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionIW>();
            var count = await connection.Table<TestTrackedTireInspectionIW>().CountAsync();
            if (count > 0)
            {
                var item = await connection.Table<TestTrackedTireInspectionIW>().Where(x => x.Id < 0).OrderBy(x => x.Id)
                    .FirstOrDefaultAsync();
                if (item != null)
                {
                    return item.Id = item.Id - 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Photos of the inspection not flagged IsDeleted, matched through the
        /// TestTrackedTireInspection property as in the photo delete by inspection.
        /// </summary>
        public async Task<List<TestTrackedTireInspectionPhoto>> GetTestTrackedTireInspectionPhotosAsync(int testTrackedTireinspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionPhoto>();
            return await connection.Table<TestTrackedTireInspectionPhoto>()
                .Where(photo => photo.TestTrackedTireInspection == testTrackedTireinspectionId && !photo.IsDeleted)
                .ToListAsync();
        }

        /// <summary>
        /// Returns null when no photo has this Id; the IsDeleted flag is not checked here.
        /// </summary>
        public async Task<TestTrackedTireInspectionPhoto> GetTestTrackedTireInspectionPhotosByIdAsync(int testTrackedTireinspectionPhotoId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionPhoto>();
            return await connection.Table<TestTrackedTireInspectionPhoto>()
                .FirstOrDefaultAsync(photo => photo.Id == testTrackedTireinspectionPhotoId);
        }

        /// <summary>
        /// Returns the custom measurements configured for a test instruction, named in the
        /// requested language.
        /// </summary>
        public async Task<List<CustomMeasurementType>> GetCustomMeasurementTypeByTestInstructionId(int testInstructionId, string languageCode)
        {
            var connection = await VerifyTablesAndGetConnection<CustomMeasurementType, TestInstructionCustomMeasurement, CustomMeasurementTypeLanguage>();
            // All three tables are read in full and joined in memory, so the work grows with the
            // whole tables rather than with one instruction.
            var testInstructionCustomMeasurements = await connection.Table<TestInstructionCustomMeasurement>().ToListAsync();
            var allCustomMeasurementTypes = await connection.Table<CustomMeasurementType>().ToListAsync();
            var customMeasurementTypeLanguages = await connection.Table<CustomMeasurementTypeLanguage>().ToListAsync();
            // These are inner joins, so an instruction measurement drops out if its type is
            // missing or has no language row for languageCode. The result reuses
            // CustomMeasurementType only to carry values: Id is the
            // TestInstructionCustomMeasurement Id, not the type's Id. Name comes from the language
            // row, NoOfInput from the instruction measurement cast to byte, and GrooveOrRib from
            // the type. Example: instruction measurement 31 pointing at type 4 that has a row for
            // the language yields Id 31.
            var customMeasurementTypes = (from a in (from a in testInstructionCustomMeasurements
                                                     join b in allCustomMeasurementTypes on a.CustomMeasurementTypeId equals b.Id
                                                     select new { a, b })
                             join c in customMeasurementTypeLanguages on new { id = a.b.Id, ln = languageCode } equals new { id = c.CustomMeasurementTypeId, ln = c.LanguageCode }
                             where a.a.TestInstructionId == testInstructionId && !a.a.IsDeleted && a.b.IsActive
                             select new { a.a.Id, Name = c.Name, b = a.b, a.a.NoOfInput })
                             .Select(s => new CustomMeasurementType
                             {
                                 Id = s.Id,
                                 Name = s.Name,
                                 NoOfInput = (byte)s.NoOfInput,
                                 GrooveOrRib = s.b.GrooveOrRib
                             })
                            .ToList();


            return customMeasurementTypes;
        }

        /// <summary>
        /// Returns null when no instruction measurement has this Id; its IsDeleted flag is not
        /// checked.
        /// </summary>
        public async Task<TestInstructionCustomMeasurement> GetTestInstructionCustomMeasurementById(int testInstructionCustomMeasurementId)
        {
            var connection = await VerifyTableAndGetConnection<TestInstructionCustomMeasurement>();
            return await connection.Table<TestInstructionCustomMeasurement>().FirstOrDefaultAsync(a => a.Id == testInstructionCustomMeasurementId);
        }

        /// <summary>
        /// Deletes all CM rows of the inspection one by one. When nothing matches, the list is
        /// empty and the loop does not run.
        /// </summary>
        public async Task DeleteExistingTestTrackedTireInspectionsCMByInspectionId(int testTrackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionCM>();
            var res = await connection.Table<TestTrackedTireInspectionCM>().Where(x => x.TestTrackedTireInspectionId == testTrackedTireInspectionId)
                    .ToListAsync();
            if (res != null)
            {
                foreach (var tireInspectionCM in res)
                {
                    await connection.DeleteAsync(tireInspectionCM);
                }
            }
        }

        /// <summary>
        /// Next local CM Id, using the same scheme: one below the lowest negative CM Id, otherwise
        /// -1.
        /// </summary>
        public async Task<int> GetNextNewTestTrackedTireInspectionCMIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionCM>();
            var count = await connection.Table<TestTrackedTireInspectionCM>().CountAsync();
            if (count > 0)
            {
                var item = await connection.Table<TestTrackedTireInspectionCM>().Where(x => x.Id < 0).OrderBy(x => x.Id)
                    .FirstOrDefaultAsync();
                if (item != null)
                {
                    return item.Id = item.Id - 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Deletes through raw SQL, with the Id formatted into the statement text. Returns true
        /// when at least one row was removed and false when no reading had that Id.
        /// </summary>
        public async Task<bool> DeleteOdometerByIdAsync(int odometerId)
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();
            int res = await connection.ExecuteAsync(string.Format("DELETE FROM TestOdometerReading WHERE Id = {0}", odometerId.ToString()));

            return (res > 0);
        }

        /// <summary>
        /// Raw-SQL delete of one inspection by Id. Returns true when a row was removed; child rows
        /// in other tables are not touched.
        /// </summary>
        public async Task<bool> DeleteTestTrackedTireInspectionByIdAsync(int inspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            int res = await connection.ExecuteAsync(string.Format("DELETE FROM TestTrackedTireInspection WHERE Id = {0}", inspectionId.ToString()));

            return (res > 0);
        }

        /// <summary>
        /// Overload narrowed to one test instruction: the newest reading of the vehicle in that
        /// instruction that is not flagged IsDeleted, or null when none qualify.
        /// </summary>
        public async Task<TestOdometerReading> GetLatestTestOdometerreadingByVehicleId(int vehicleId, int testInstructionID)
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();
            return await connection.Table<TestOdometerReading>().Where(a => a.IsDeleted == false && a.TestInstructionId == testInstructionID && a.IndividualVehicleId == vehicleId).OrderByDescending(b => b.DateTime).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Readings of the vehicle in the instruction, newest first. Unlike the one-argument
        /// overload, it leaves out readings flagged IsDeleted.
        /// </summary>
        public async Task<List<TestOdometerReading>> GetTestOdometerReadingsByVehicleId(int vehicleId, int testInstructionID)
        {
            var connection = await VerifyTableAndGetConnection<TestOdometerReading>();
            return await connection.Table<TestOdometerReading>().Where(a => a.IsDeleted == false && a.TestInstructionId == testInstructionID && a.IndividualVehicleId == vehicleId).OrderByDescending(b => b.DateTime).ToListAsync();
        }

        /// <summary>
        /// Deletes the inspection rows with the given Id by calling DeleteAsync on each fetched
        /// object. No row matching is not an error, and child RTD, HT, IW, CM, damage and photo
        /// rows are not touched.
        /// </summary>
        public async Task DeleteLocalTestTrackedTireInspectionById(int id)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspection>();
            var res = await connection.Table<TestTrackedTireInspection>().Where(x => x.Id == id)
                                .ToListAsync();
            if (res != null)
            {
                foreach (var item in res)
                {
                    await connection.DeleteAsync(item);
                }
            }
        }

        /// <summary>
        /// Plain photo upsert by Id. Unlike SaveAllTestTrackedTireInspectionsPhoto, it neither
        /// assigns a SurrogateId nor writes a PhotoUploadLog entry.
        /// </summary>
        public async Task InsertOrUpdateTestTireInspectionPhoto(TestTrackedTireInspectionPhoto testTrackedTireInspectionPhoto)
        {
            var connection = await VerifyTableAndGetConnection<TestTrackedTireInspectionPhoto>();
            var existingphoto=await connection.Table<TestTrackedTireInspectionPhoto>().FirstOrDefaultAsync(x => x.Id == testTrackedTireInspectionPhoto.Id);
            if(existingphoto!=null)
            {
                await connection.UpdateAsync(testTrackedTireInspectionPhoto);
            }
            else
            {
                await connection.InsertAsync(testTrackedTireInspectionPhoto);
            }
        }
    }
}
